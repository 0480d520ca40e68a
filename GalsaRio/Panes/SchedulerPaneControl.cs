/*
 * Hosts a scheduler browser pane tied to one state id. InitializeBrowser creates the scheduler
 * proxy and a SchedulerExports that carries that id, registers the exports with the browser and
 * loads the scheduler page, so the page's appointment calls reach the appointment stored under
 * this pane's id.
 */
using GalsaRio.BrowserHost;
using GalsaRio.Interactions;
using GalsaRio.OutlookLogics;
using GalsaRio.Panes.SchedulerPane;

namespace GalsaRio.Panes
{
    public class SchedulerPaneControl : BrowserPaneControl
    {
        private readonly ContextManager _contextManager;
        private readonly string _stateId;

        public SchedulerPaneControl(ContextManager contextManager, string stateId) : base(contextManager.SettingHub, contextManager.I18nHelper)
        {
            _contextManager = contextManager;
            // A null stateId is not rejected here; SchedulerExports throws when InitializeBrowser
            // builds it.
            _stateId = stateId;
        }

        public SchedulerExports SchedulerExports { get; private set; }

        public SchedulerCTIProxy SchedulerCTIProxy { get; private set; }

        public override IBrowserController InitializeBrowser(IBrowserHost browserHost)
        {
            var contentBrowser = base.InitializeBrowser(browserHost);
            // The runner looks up BrowserController when a script runs, not when the proxy is
            // built.
            SchedulerCTIProxy = new SchedulerCTIProxy(js => this.BrowserController.ExecuteJavascript(js));
            SchedulerExports = new SchedulerExports(_contextManager, SchedulerCTIProxy, _stateId);
            contentBrowser.RegisterInteraction(SchedulerExports);
            var contentUrl = GetBrowserUrl();
            contentBrowser.LoadUrl(contentUrl);
            return contentBrowser;
        }

        public string GetBrowserUrl()
        {
            var relativeUrl = _contextManager.SettingHub.PluginSettings.GetSchedulerUrl();
            // The same path rule as the main pane applies: forward slashes in the setting become
            // backslashes before joining with the app root.
            return System.IO.Path.Combine(_contextManager.SettingHub.Paths.AppRootPath(), relativeUrl.Replace("/", "\\"));
        }
    }
}
