using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	/// <summary>
	/// Carries the frame name and URL of a reload.
	/// </summary>
	public class BrowserReloadedEventArgs: EventArgs
	{
		/// <summary>
		/// Name of target frame.
		/// </summary>
		public string TargetFrameName { get; set; }

		/// <summary>
		/// Target contains the full URL that the popup is expected to load.
		/// </summary>
		public string TargetUrl { get; set; }

		public BrowserReloadedEventArgs()
		{
		}
	}
}
