using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	public class BeforePopupDisplayEventArgs: EventArgs
	{
		/// <summary>
		/// Set to true when the handler has shown or suppressed the popup itself.
		/// </summary>
		public bool Handled { get; set; }

		/// <summary>
		/// If no_javascript_access is true then the new page and may be
		/// loaded with miminal renderer resources (for example, without an associated V8
		/// context).
		/// </summary>
		public bool NoJavascriptAccess { get; set; }

		/// <summary>
		/// Name of target frame.
		/// </summary>
		public string TargetFrameName { get; set; }
		
		/// <summary>
		/// Target contains the full URL that the popup is expected to load.
		/// </summary>
		public string TargetUrl { get; set; }
	}
}
