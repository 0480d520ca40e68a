using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	public class BrowserStartDownloadingEventArgs: EventArgs
	{
		/// <summary>
		/// Set only through the constructor.
		/// </summary>
		public string OriginalUrl { get; private set; }

		/// <summary>
		/// Show or disable File Save Dialog.
		/// </summary>
		public bool ShowDialog { get; set; }

		/// <summary>
		/// File name offered for saving.
		/// </summary>
		public string SuggestedName { get; set; }

		public BrowserStartDownloadingEventArgs(string originalUrl)
		{
			OriginalUrl = originalUrl;
		}
	}
}
