/*
 * Maps action names to handler delegates and runs them when a call arrives from the other process.
 * A subclass calls InitFunctions with a type, and each public method of that type carrying
 * ClientMethodAttribute is registered under its name, wrapped by CreateProxy. Handle looks up the
 * action and ignores unknown names. It turns any exception a handler throws into an
 * UnHandledExceptionOccured event instead of letting it propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using GalsaRio.BrowserHost.EventHandling;
using GalsaRio.Infrastructure.Interactions;

namespace GalsaRio.BrowserHost.Interactions
{
	public abstract partial class BrowserInterProcessCommunicatorBase: IBrowserInterProcessCommunicator
	{
		protected Dictionary<string, InteractionRequestActionListener> _functions =
			new Dictionary<string, InteractionRequestActionListener>();

		public  event EventHandler<UnHandledExceptionOccuredEventArgs> UnHandledExceptionOccured;

		public virtual void Handle(string action, string args, MethodExecutionContext e)
		{
			try
			{
				// Names are matched case-sensitively, so the action must match the method name
				// exactly.
				if (_functions.ContainsKey(action)) _functions[action](args, e);
			}
			catch (Exception err)
			{
				OnUnHandledExceptionOccured(new UnHandledExceptionOccuredEventArgs {Error = err});
			}
		}

		protected virtual void OnUnHandledExceptionOccured(UnHandledExceptionOccuredEventArgs e)
		{
			UnHandledExceptionOccured?.Invoke(this, e);
		}

		protected virtual void InitFunctions<T>()
		{
			var type = typeof(T);
			var clientMethodType = typeof(ClientMethodAttribute);

			var remoteCalls = type.GetMethods().Where(it => it.CustomAttributes.Any(ca => ca.AttributeType == clientMethodType));
			// Methods sharing a name, such as overloads, overwrite one another, leaving the last
			// one GetMethods returned.
			foreach (var remoteCall in remoteCalls) _functions[remoteCall.Name] = CreateProxy(remoteCall);
		}

		public static string ToJson(object args)
		{
			return JsonConvert.SerializeObject(args,
				Formatting.None,
				new JsonSerializerSettings
				{
					Converters = new JsonConverter[]
					{
						new StringEnumConverter(),
						new Extensions.JsonGenericDictionaryOrArrayConverter()
					},
					ContractResolver = new CamelCasePropertyNamesContractResolver()
				});
		}
	}
}
