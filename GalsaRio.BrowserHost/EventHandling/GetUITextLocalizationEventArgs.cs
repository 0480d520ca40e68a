/*
 * Request-and-reply event data: the key is fixed at construction, and a handler fills in
 * Localization.
 */
using System;

namespace GalsaRio.BrowserHost.EventHandling
{
	public class GetUITextLocalizationEventArgs: EventArgs
	{
		public string Key { get; private set; }

		public string Localization { get; set; }

		public GetUITextLocalizationEventArgs(string key)
		{
			Key = key;
		}
	}
}
