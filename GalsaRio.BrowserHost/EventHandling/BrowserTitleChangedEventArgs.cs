/*
 * Event data carrying the page's new title to title-change handlers.
 */
using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	public class BrowserTitleChangedEventArgs: EventArgs
	{
		public string Title { get; set; }
	}
}
