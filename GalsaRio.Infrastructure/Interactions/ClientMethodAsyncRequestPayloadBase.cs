/*
 * Base payload for async client-method requests. Json.NET serializes only CallbackId, while
 * CallContext and CallbackFunctions stay in memory.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace GalsaRio.Infrastructure.Interactions
{
    public class ClientMethodAsyncRequestPayloadBase
    {
        public string CallbackId { get; set; }

        [JsonIgnore]
        public object CallContext { get; set; }

        [JsonIgnore]
        public Func<object, bool>[] CallbackFunctions { get; set; }

        /// <summary>
        /// Gives null when the array is null or empty, otherwise its first function.
        /// </summary>
        public Func<object, bool> GetCallbackFunction() => CallbackFunctions?.FirstOrDefault();
    }
}
