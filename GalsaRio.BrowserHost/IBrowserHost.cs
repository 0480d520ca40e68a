/*
 * Contract for the browser runtime: creating browser controls, running the process and shutting
 * down.
 */
namespace GalsaRio.BrowserHost
{
	public interface IBrowserHost
	{
		IBrowserController CreateBrowserControl();

		void ExecuteProcess();

		void ShutDown();
	}
}
