/*
 * Hosts the add-in's main browser pane and connects it to the rest of the program.
 * InitializeBrowser builds the CTI proxy and the exports object, registers the exports with the
 * browser and loads a local page; it has to run before the task pane's visibility handler or an
 * update notice uses the proxy. Update checks requested before InitUpdateController are remembered
 * in a flag and run once the controller exists, and they run again when the machine resumes from
 * sleep. ShowLogIn opens a separate login form whose OAuth result is sent back to the page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.Office.Tools;
using Microsoft.Win32;

using GalsaRio.BrowserHost;
using GalsaRio.BrowserHost.EventHandling;
using GalsaRio.Forms;
using GalsaRio.Infrastructure;
using GalsaRio.Interactions;
using GalsaRio.OutlookLogics;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.OutlookLogics.Updater;
using GalsaRio.OutlookLogics.Updater.i18n;
using GalsaRio.Panes.MainPane;
using GalsaRio.Updating;

namespace GalsaRio.Panes
{
    public class MainPaneControl : BrowserPaneControl
    {
        private readonly ContextManager _contextManager;
        private LogInForm _loginForm;
        /// <summary>
        /// Set when CheckUpdates is called before UpdateController exists; InitUpdateController
        /// reads it once, at its end, to run the deferred check.
        /// </summary>
        private bool _pendingCheckUpdates = false;
        /// <summary>
        /// Kept from InitializeBrowser so InitLogInForm can give the login form a browser; until it
        /// is set, no login form can be built.
        /// </summary>
        private IBrowserHost _browserHost;

        public MainCTIState MainCTIState { get; set; } = new MainCTIState();

        public MainPaneControl(ContextManager contextManager) : base(contextManager.SettingHub, contextManager.I18nHelper)
        {
            _contextManager = contextManager;
        }

        public MainExports MainExports { get; private set; }

        public MainCTIProxy MainCTIProxy { get; private set; }

        public UpdaterController UpdateController { get; private set; }

        public void Alert(string message, string title = null)
        {
            this.SafeBeginInvoke(() =>
            {
                // A null, empty or whitespace title falls back to the brand's app name.
                var realTitle = string.IsNullOrWhiteSpace(title) ?
                    _contextManager.SettingHub.Branding.brandConfig.appName : title;
                MessageBox.Show(this, message, realTitle, MessageBoxButtons.OK);
            });
        }

        public override IBrowserController InitializeBrowser(IBrowserHost browserHost)
        {
            _browserHost = browserHost;
            var contentBrowser = base.InitializeBrowser(browserHost);
            // The lambda reads BrowserController each time a script runs, not when the proxy is
            // created.
            MainCTIProxy = new MainCTIProxy(js => this.BrowserController.ExecuteJavascript(js));
            MainExports = new MainExports(_contextManager, MainCTIProxy);
            contentBrowser.RegisterInteraction(MainExports);
            // The handled flag comes from EvaluateTargetUrl, which returns false only for blank,
            // whitespace or about:blank targets.
            contentBrowser.Events.BeforePopupDisplay += (o, e) =>
            {
                e.Handled = EvaluateTargetUrl(contentBrowser, e.TargetUrl);
            };
            var contentUrl = GetBrowserUrl();
            contentBrowser.LoadUrl(contentUrl);
            return contentBrowser;
        }

        private bool EvaluateTargetUrl(IBrowserController contentBrowser, string targetUrl)
        {
            var handled = false;
            if (!string.IsNullOrWhiteSpace(targetUrl) && targetUrl != "about:blank")
            {
                // A plain case-sensitive substring test: a URL ending in /version and one
                // containing versions both match and show the version box instead of opening
                // anything.
                if ((targetUrl ?? string.Empty).Contains("version"))
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    MessageBox.Show($"TelraRio for Outlook Version: {versionInfo.FileVersion}", "TelraRio for Outlook", MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    handled = true;
                }
                else
                {
                    // Other popup targets open in the system browser, never in this panel, whose
                    // page can call the add-in's methods.
                    MainExports.OpenUrlInSystemBrowser(new { url = targetUrl });
                    handled = true;
                }
            }
            return handled;
        }

        public string GetBrowserUrl()
        {
            var relativeUrl = _contextManager.SettingHub.PluginSettings.GetMainUrl();
            // Forward slashes become backslashes before the join, so a setting such as
            // web/main.html becomes web\main.html under the app root.
            return Path.Combine(_contextManager.SettingHub.Paths.AppRootPath(), relativeUrl.Replace("/", "\\"));
        }

        public override Microsoft.Office.Tools.CustomTaskPane InitializeTaskPane(CustomTaskPaneCollection taskPanes, string paneTitle = EmptyTaskPaneTitle, object window = null)
        {
            var pane = base.InitializeTaskPane(taskPanes, paneTitle, window);

            // MainCTIProxy must already exist when the pane's visibility changes, so
            // InitializeBrowser has to have run first.
            pane.VisibleChanged += (s, e) =>
            {
                MainCTIProxy.NotifyCTIPanelVisibleChanged(pane.Visible);
            };
            return pane;
        }

        public void InitUpdateController()
        {
            var updateLocalizationsAccessor = _contextManager.I18nHelper.GetAccessor<UpdaterFormLocalizations>();
            UpdateController = new UpdaterController(_contextManager.SettingHub, updateLocalizationsAccessor, new NewUpdateCheckingOptions()
            {
                CurrentVersion = _contextManager.SettingHub.Branding.version,
                BrandCode = _contextManager.SettingHub.Branding.brandConfig.code,
                UpdateServerUrl = _contextManager.SettingHub.PluginSettings.GetUpdateUrl(),
                UpdatePackagesStorageFolder = _contextManager.SettingHub.Paths.GetUpdatePackagesFolder().AssertDirectoryWritable()
            });
            // Each time the user skips a version, a modal alert owned by this pane explains the
            // effect of that choice.
            UpdateController.OnSkipThisVersion += (sender, skippedVersions) =>
            {
                var alerter = new UpdaterAlerter()
                {
                    Icon = _contextManager.SettingHub.Paths.GetAppIconFilePath().ReadIcon(),
                    Text = _contextManager.SettingHub.Branding.brandConfig.appName,
                    SubTitle = updateLocalizationsAccessor.Localizations.MessageAlertWhenSkipVersion,
                    MainActionButtonText = updateLocalizationsAccessor.Localizations.Ok
                };
                alerter.ShowDialog(this);
            };

            // These ServicePointManager settings apply to the whole application domain, so every
            // HttpWebRequest-based call from then on, not only the update check, is limited to TLS
            // 1.2.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            SystemEvents.PowerModeChanged += (o, e) =>
            {
                if (e.Mode == PowerModes.Resume)
                {
                    this.CheckUpdates();
                }
            };

            if (_pendingCheckUpdates)
            {
                this.CheckUpdates();
            }
        }

        public void CheckUpdates()
        {
            // Three gates come first: the controller must exist, the plugin setting must allow
            // checks, and the registry value under the brand's short app name must be true, with a
            // missing value counting as off.
            if (UpdateController == null)
            {
                _pendingCheckUpdates = true;
                return;
            }

            if (!_contextManager.SettingHub.PluginSettings.GetCheckUpdate())
            {
                return;
            }

            var updateSettingKey = _contextManager.SettingHub.Branding.brandConfig.shortAppName;
            var enableCheckUpdate = RegistryHelper.IsCheckUpdateOn(updateSettingKey);
            if (!enableCheckUpdate.GetValueOrDefault())
            {
                return;
            }

            // The check runs on a thread-pool task after a 10000 ms delay, so this method returns
            // at once.
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(10000);
                    var hasUpdates = await UpdateController.CheckUpdates();
                    if (hasUpdates)
                    {
                        // LatestJson is read only after CheckUpdates reports an update; when it is
                        // null, nothing is shown and the page is not told.
                        var latestJson = UpdateController.UpdateManager.LatestJson;
                        if (latestJson == null)
                        {
                            return;
                        }

                        // if user has chosen to skip this version, we wouldn't show the notification bar.
                        if (!UpdateController.IsVersionSkipped(latestJson.Version))
                        {
                            // auto pop notification when any update found
                            this.ShowNewReleaseNotification();
                        }

                        // The page is notified even when the version was skipped; skipping only
                        // suppresses the popup.
                        Logger.Instance.Info("Found new update, notify CTI", $"version {latestJson.Version}");
                        this.MainCTIProxy.NotifyBackendSettingsChanged(new { hasUpdates, latestVersion = latestJson.Version });
                    }
                }
                catch
                {
                }
            });
        }

        public void ShowNewReleaseNotification()
        {
            if (UpdateController == null)
            {
                return;
            }

            // CheckUpdates calls this from a thread-pool task, so the popup is posted through
            // SafeBeginInvoke instead of being shown directly.
            this.SafeBeginInvoke(() =>
            {
                UpdateController.ShowNewReleaseNotificationPopup();
            });
        }

        /// <summary>
        /// Returns a controller only when it builds a new form; it returns null when no browser
        /// host is stored yet, or when an earlier form is still open and not disposing, and leaves
        /// that form as it is.
        /// </summary>
        private IBrowserController InitLogInForm()
        {
            if (this._browserHost == null)
            {
                return null;
            }
            if (_loginForm != null && !_loginForm.IsDisposed && !_loginForm.Disposing)
            {
                return null;
            }

            _loginForm = new LogInForm(_contextManager.SettingHub);
            var browserController = _loginForm.InitializeBrowserControl(this._browserHost);
            this.InitializeBrowserI18n(browserController);

            // When OAuth completes, the redirect URL goes to the page first and then the form
            // closes, both through SafeBeginInvoke.
            _loginForm.OAuthorizationCompleted += (o, e) =>
            {
                this.SafeBeginInvoke(() =>
                {
                    this.MainCTIProxy.OauthRedirect(e.RedirectUrl);
                    _loginForm.Close();
                });
            };
            return browserController;
        }

        public void ShowLogIn(string loginUrl)
        {
            if (this.TaskPane == null)
            {
                return;
            }

            this.MainCTIProxy.ConsoleLog("[addin] Open login url ..", loginUrl);
            this.SafeBeginInvoke(() =>
            {
                if (!this.TaskPane.Visible)
                {
                    this.TaskPane.Visible = true;
                }

                var controller = this.InitLogInForm();
                _loginForm.Show();
                _loginForm.TopLevel = true;
                if (!_loginForm.Focused)
                {
                    _loginForm.BringToFront();
                    _loginForm.Focus();
                    _loginForm.Activate();
                }
                // An already open login form is only brought forward; loginUrl is loaded only into
                // a form built by this call.
                if (controller != null)
                {
                    controller.LoadUrl(loginUrl);
                }
            });
        }
    }
}
