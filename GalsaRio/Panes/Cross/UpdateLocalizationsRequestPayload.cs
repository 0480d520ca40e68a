/*
 * Bundles localized strings for the ribbon, the updater form and the browser UI, plus a flag for a
 * CTI-ready notification.
 */
namespace GalsaRio.Panes.Cross
{
    using System.Collections.Generic;
    using GalsaRio.BrowserHost.i18n;
    using GalsaRio.Infrastructure.Interactions;
    using GalsaRio.OutlookLogics.Updater.i18n;

    public class UpdateLocalizationsRequestPayload : ClientMethodAsyncRequestPayloadBase
    {
        /// <summary>
        /// Starts empty, so readers can enumerate it without a null check; the other two
        /// localization objects start null.
        /// </summary>
        public Dictionary<string, string> RibbonLocalizations { get; set; } = new Dictionary<string, string>();

        public UpdaterFormLocalizations UpdaterFormLocalizations { get; set; }
        
        public BrowserUITextLocalizations BrowserUITextLocalizations { get; set; }
        
        public bool IsCTIReadyNotify { get; set; }
    }
}
