using System.Reflection;

namespace GalsaRio.BrowserHost.Interactions
{
	public abstract partial class BrowserInterProcessCommunicatorBase
	{
		/// <summary>
		/// Builds the listener that runs one client method of the registered handler.
		/// </summary>
		protected abstract InteractionRequestActionListener CreateProxy(MethodInfo methodInfo);
	}
}
