/*
 * Bundles the per-call hooks a handler uses to run callbacks, set a return value or an error
 * message, and post callbacks.
 */
using System;
using System.Threading.Tasks;

namespace GalsaRio.BrowserHost.Interactions
{
	public class MethodExecutionContext
	{
		public Func<Task<object>, Task> CallbackRunner { get; set; }

		public object CurrentRemoteCallContext { get; set; }

		public Action<object> ReturnValueSetter { get; set; }

		public Action<string> ExceptionSetter { get; set; }

		public Action<string, string> CallbackPost { get; set; }

		public object Functions { get; set; }
	}
}
