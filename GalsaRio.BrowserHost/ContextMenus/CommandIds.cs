/*
 * Fixed numeric identifiers for the browser's own context-menu commands: inspect, reload and
 * attaching a debugger.
 */
namespace GalsaRio.BrowserHost.ContextMenus
{
	public class CommandIds
	{
		public const int ContextCommand_Inspect = 1000;

		public const int ContextCommand_Reload = 1001;

		public const int ContextCommand_AttachDebugger = 1002;
	}
}
