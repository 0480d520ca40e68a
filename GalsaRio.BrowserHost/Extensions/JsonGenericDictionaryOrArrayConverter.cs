/*
 * Lets Json.NET read any type that implements exactly one IDictionary<TKey, TValue>, from either a
 * JSON object or a JSON array of key-value pairs. Writing is left to the default serializer.
 * ReadJson finds the key and value types and reflectively calls the generic ReadJsonGeneric with
 * them. That method fills the existing dictionary, or a new one made by the contract resolver's
 * default creator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace GalsaRio.BrowserHost.Extensions
{
	public partial class JsonGenericDictionaryOrArrayConverter: JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			// A type exposing several IDictionary interfaces is refused, because ReadJson could
			// not pick one key and value pair.
			return objectType.GetDictionaryKeyValueTypes().Count() == 1;
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		object ReadJsonGeneric<TKey, TValue>(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JsonToken tokenType = reader.TokenType;

			var existingDictionary = existingValue as IDictionary<TKey, TValue>; // Have to use an IDictionary<TKey, TValue> and not a Dictionary<TKey, TValue> since the type may be ObservableDictionary<TKey, TValue>, for instance.

			if (existingDictionary == null)
			{
				existingDictionary = (IDictionary<TKey, TValue>) serializer.ContractResolver.ResolveContract(objectType).DefaultCreator();
			}

			if (tokenType == JsonToken.StartArray)
			{
				// The caller's serializer reads the items, so its settings and converters apply.
				var list = serializer.Deserialize<KeyValuePair<TKey, TValue>[]>(reader);
				// A null result returns the original existing value rather than the dictionary
				// that may have just been created.
				if (list == null)
					return existingValue;
				foreach (var pair in list)
				{
					// For a standard Dictionary, Add throws on a repeated key, so an array that
					// repeats a key fails the read.
					existingDictionary.Add(pair);
				}
			}
			else if (tokenType == JsonToken.StartObject)
				serializer.Populate(reader, existingDictionary);

			return existingDictionary;
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var pair = objectType.GetDictionaryKeyValueTypes().Single();

			var method = GetType().GetMethod("ReadJsonGeneric", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
			return method.MakeGenericMethod(pair.Key, pair.Value).Invoke(this, new[] {reader, objectType, existingValue, serializer});
		}
	}
}
