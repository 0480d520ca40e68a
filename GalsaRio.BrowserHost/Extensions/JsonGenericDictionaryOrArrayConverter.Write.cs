using System;
using Newtonsoft.Json;

namespace GalsaRio.BrowserHost.Extensions
{
	public partial class JsonGenericDictionaryOrArrayConverter
	{
		/// <summary>
		/// Never called: CanWrite is false, so the serializer writes dictionaries itself.
		/// </summary>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
