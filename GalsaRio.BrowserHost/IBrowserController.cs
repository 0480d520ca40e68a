/*
 * Contract for one embedded browser. It provides the Windows Forms control to place on a form,
 * navigation, dev tools, script execution and its event hub. It also registers a handler for calls
 * from page script and returns the communicator that dispatches them.
 */
using System;
using System.Windows.Forms;
using GalsaRio.BrowserHost.Interactions;
using GalsaRio.Infrastructure.Interactions;

namespace GalsaRio.BrowserHost
{
	public interface IBrowserController: IDisposable
	{
		Control Browser { get; }

		void LoadUrl(string url);

		void ShowDevTools();

		BrowserControllerEvents Events { get; }

		void ExecuteJavascript(ExecuteJavaScriptRequest request);

		IBrowserInterProcessCommunicator RegisterInteraction<TJsFunctionsHandler>(TJsFunctionsHandler jsFunctionHandler)
			where TJsFunctionsHandler : IJsFunctionsHandler;
	}
}
