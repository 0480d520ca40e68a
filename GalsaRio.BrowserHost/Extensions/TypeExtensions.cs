/*
 * Reflection helpers that find the IDictionary<TKey, TValue> interfaces a type implements, so the
 * JSON converter can check for one and take its key and value types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaRio.BrowserHost.Extensions
{
	static class TypeExtensions
	{
		public static IEnumerable<Type> GetInterfacesAndSelf(this Type type)
		{
			if (type == null)
				throw new ArgumentNullException();

			// A type's interface list never includes the type itself, so an interface such as
			// IDictionary<string, int> is put first so that it can match.
			if (type.IsInterface)
				return new[] {type}.Concat(type.GetInterfaces());
			return type.GetInterfaces();
		}

		public static IEnumerable<KeyValuePair<Type, Type>> GetDictionaryKeyValueTypes(this Type type)
		{
			foreach (var intType in type.GetInterfacesAndSelf())
			{
				if (intType.IsGenericType
				    && intType.GetGenericTypeDefinition() == typeof(IDictionary<,>))
				{
					var args = intType.GetGenericArguments();
					if (args.Length == 2) yield return new KeyValuePair<Type, Type>(args[0], args[1]);
				}
			}
		}
	}
}
