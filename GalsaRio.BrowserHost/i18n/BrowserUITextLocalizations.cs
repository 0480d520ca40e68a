/*
 * Default English labels for the browser's context-menu commands; InspectFormTitle has no default
 * and stays null.
 */
namespace GalsaRio.BrowserHost.i18n
{
	public class BrowserUITextLocalizations
	{
		public string InspectFormTitle { get; set; }

		public string Inspect { get; set; } = "Inspect";

		public string Reload { get; set; } = "Reload";

		public string AttachDebugger { get; set; } = "Attach Debugger";
	}
}
