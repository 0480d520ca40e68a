/*
 * Extension helpers that turn any object into text, camel-cased JSON, or a dictionary.
 * ToStringDictionary hands off to the generic ToDictionary, which serializes without the settings
 * ToJson passes, so its keys keep the member names the serializer emits rather than camel-cased
 * ones.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace GalsaRio.OutlookLogics
{
    public static class ObjectExtensions
    {
        public static string ToStringEx(this object obj)
        {
            // A null receiver yields null instead of the NullReferenceException a direct ToString
            // call would raise.
            return obj == null ? null : obj.ToString();
        }

        public static string ToJson(this object obj, Formatting formatting = Formatting.None)
        {
            // Enums are written by name rather than number, and property names are camel-cased, so
            // FirstName is emitted as firstName.
            return JsonConvert.SerializeObject(obj, formatting, new JsonSerializerSettings
            {
                Converters = new JsonConverter[] { new StringEnumConverter() },
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }

        public static Dictionary<string, string> ToStringDictionary(this object obj)
        {
            return obj.ToDictionary<string, string>();
        }

        /// <summary>
        /// Round-trips through JSON, so only members the serializer emits become keys, and values
        /// must deserialize to TValue or the call throws.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this object obj)
        {
            var json = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(json);
        }
    }
}
