using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	/// <summary>
	/// Raised when navigation fails.
	/// </summary>
	public class BrowserLoadingErrorEventArgs: EventArgs
	{
		/// <summary>
		/// Contains the failure error code
		/// </summary>
		public int ErrorCode { get; set; }

		/// <summary>
		/// Contains the failure text.
		/// </summary>
		public string ErrorText { get; set; }

		/// <summary>
		/// Contains the URL that failed to load
		/// </summary>
		public string FailedUrl { get; set; }
	}
}
