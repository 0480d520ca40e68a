/*
 * Dispatches a named action with its argument string and execution context, and reports handler
 * exceptions through an event.
 */
using System;
using GalsaRio.BrowserHost.EventHandling;
using GalsaRio.BrowserHost.Interactions;

namespace GalsaRio.BrowserHost
{
	public interface IBrowserInterProcessCommunicator
	{
		void Handle(string action, string args, MethodExecutionContext e);
		event EventHandler<UnHandledExceptionOccuredEventArgs> UnHandledExceptionOccured;
	}
}
