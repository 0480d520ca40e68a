using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	/// <summary>
	/// Raised as a frame begins loading.
	/// </summary>
	public class BrowserLoadingStartedEventArgs: EventArgs
	{
		/// <summary>
		/// Contains the frame name.
		/// </summary>
		public string FrameName { get; set; }

		/// <summary>
		/// Contains the full URL that is being loaded.
		/// </summary>
		public string Url { get; set; }
	}
}
