/*
 * Event data wrapping an exception caught while dispatching a browser-side call.
 */
using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	public class UnHandledExceptionOccuredEventArgs: EventArgs
	{
		public Exception Error { get; set; }
	}
}
