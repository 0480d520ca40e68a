/*
 * Carries the context-menu items about to be added; a handler can replace them through the public
 * setter.
 */
using System;
using System.Collections.Generic;
using GalsaRio.BrowserHost.ContextMenus;

namespace GalsaRio.BrowserHost.EventHandling
{
	public class BeforeBrowserContextMenuAddedEventArgs: EventArgs
	{
		public IEnumerable<ContextMenuItem> Menus { get; set; }
	}
}
