using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	/// <summary>
	/// Raised once a frame finishes loading.
	/// </summary>
	public class BrowserLoadingEndEventArgs: EventArgs
	{
		/// <summary>
		/// Contains the full URL that is being loaded.
		/// </summary>
		public string FrameUrl { get; set; }

		/// <summary>
		/// Contains the HTTP status code.
		/// </summary>
		public int HttpStatusCode { get; set; }
	}
}
