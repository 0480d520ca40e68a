/*
 * Checks that JsonGenericDictionaryOrArrayConverter reads dictionaries written as arrays of
 * Key/Value objects, including one nested as a value, so nested["a"]["x"] comes out as 1.
 */
using System.Collections.Generic;
using GalsaRio.BrowserHost.Extensions;
using Newtonsoft.Json;
using Xunit;

namespace GalsaRio.Tests.BrowserHost
{
    public class JsonGenericDictionaryOrArrayConverterTests
    {
        [Fact]
        public void ReadJson_TakesNestedDictionariesGivenAsArraysOfPairs()
        {
            var nested = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, int>>>(
                "[{\"Key\":\"a\",\"Value\":[{\"Key\":\"x\",\"Value\":1}]}]", new JsonGenericDictionaryOrArrayConverter());

            Assert.Equal(1, nested["a"]["x"]);
        }
    }
}
