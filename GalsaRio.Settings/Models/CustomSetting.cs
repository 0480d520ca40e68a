/*
 * Optional per-user overrides read from the JSON settings file. Each property can be null, so a
 * missing key means "not set" and PluginSettings falls back to branding or built-in defaults.
 * TimeIntervalConverter lets reloadContactsInterval be given either as a number of milliseconds or
 * in the serializer's usual TimeSpan form.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GalsaRio.Settings.Models
{
    public class CustomSetting
    {
        public bool? inspect { get; set; }
        public bool? attachDebugger { get; set; }
        public int? inspectPort { get; set; }
        public bool? checkUpdate { get; set; }
        public string updateURL { get; set; }
        public List<string> skippedVersions { get; set; }
        public int? initializeDelay { get; set; }
        public bool? loadContacts { get; set; }

        [JsonConverter(typeof(TimeIntervalConverter))]
        public TimeSpan? reloadContactsInterval { get; set; }
    }

    public class TimeIntervalConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Numeric tokens are taken as milliseconds, e.g. 7200000 becomes two hours; strings
            // such as "02:00:00" and null go through normal deserialization.
            if (reader.TokenType == JsonToken.Float
                || reader.TokenType == JsonToken.Integer)
            {
                var totalMilliseconds = (double)serializer.Deserialize(reader, typeof(double));
                return TimeSpan.FromMilliseconds(totalMilliseconds);
            }

            return serializer.Deserialize(reader, objectType);
        }

        public override bool CanConvert(Type objectType)
        {
            return true;
        }
    }
}
