/*
 * Gives a script host a set of [ClientMethod] entry points, with Entry naming one shared
 * JsFunction (scope _pluginInteractor, function emitAction). Each method takes a payload and acts
 * on Outlook, the side pane, notifications, contacts, meeting and soft-phone clients, or settings,
 * always through the ContextManager given at construction. Blocking or COM-heavy work runs inside
 * Task.Run, and pane UI work is marshalled with SafeBeginInvoke. Pane state such as MainCTIState
 * lives on MainPaneControl and is shared with the appointment manager. FetchAllContacts reports
 * back through a payload callback rather than a return value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using actions;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.Interactions;
using GalsaRio.Interactions;
using GalsaRio.OutlookLogics;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.OutlookLogics.Models;
using GalsaRio.OutlookLogics.Updater.i18n;
using GalsaRio.BrowserHost.i18n;
using GalsaRio.Notification.Models;
using GalsaRio.Panes.Cross;
using GalsaRio.Panes.MainPane.Models;
using GalsaRio.Settings.Models;

namespace GalsaRio.Panes.MainPane
{
    public class MainExports : IJsFunctionsHandler
    {
        /// <summary>
        /// Static, so every instance hands out the same descriptor object through Entry.
        /// </summary>
        private static JsFunction _jsFunction = new JsFunction
        {
            Scope = MAIN_JS_FUNCTION_SCOPE,
            FunctionName = MAIN_JS_FUNCTION_NAME,
        };

        private const string OUTLOOK_EXE = "OUTLOOK.exe";
        private const string MAIN_JS_FUNCTION_SCOPE = "_pluginInteractor";
        private const string MAIN_JS_FUNCTION_NAME = "emitAction";
        protected readonly ContextManager _contextManager;
        protected readonly ICTIProxy _ctiProxy;
        public JsFunction Entry => _jsFunction;

        /// <summary>
        /// Passes the id and parameters to the CTI proxy unchanged.
        /// </summary>
        public void PostCallback(string callbackId, string parameters)
        {
            _ctiProxy.PostCallback(callbackId, parameters);
        }

        public MainExports(ContextManager contextManager, ICTIProxy ctiProxy)
        {
            // Both dependencies are checked here, so the methods below dereference them without
            // further null checks.
            _contextManager = contextManager ?? throw new ArgumentNullException(nameof(contextManager));
            _ctiProxy = ctiProxy ?? throw new ArgumentNullException(nameof(ctiProxy));
        }

        [ClientMethod]
        public void ShowPanel(ShowPanelRequestPayload arg)
        {
            // The pane is not shown while Outlook's main window is hidden or cannot be measured.
            if (IsOutlookMinimizedHidden())
            {
                return;
            }

            // A null payload passes the default value of OpenDefaultWidth's type.
            _contextManager.MainPaneControl.ShowPane(arg?.OpenDefaultWidth ?? default);
        }

        private bool IsOutlookMinimizedHidden()
        {
            var rect = default(NativeHelper.RECT);
            // A failed GetWindowRect also counts as hidden, so an unreadable window suppresses the
            // pane just like an invisible one.
            return !NativeHelper.GetWindowRect(_contextManager.OutlookProcess.MainWindowHandle, ref rect) || !rect.IsVisible;
        }

        [ClientMethod]
        public async Task<bool> ActivateOutlookApp(ActivateOutlookAppRequestPayload arg)
        {
            // Runs on a pool thread, so the Sleep below blocks that thread and not the caller.
            await Task.Run(() =>
            {
                try
                {
                    var isMessageWindow = false;
                    dynamic window = _contextManager.OutlookMainWindow;
                    if (window != null)
                    {
                        // An Inspector is restored to a normal window and activated, which skips
                        // the relaunch below.
                        if (window is Microsoft.Office.Interop.Outlook.Inspector)
                        {
                            window.WindowState = Microsoft.Office.Interop.Outlook.OlWindowState.olNormalWindow;
                            window.Activate();
                            isMessageWindow = true;
                        }
                        // The COM reference is released whenever a window was obtained, in both
                        // the Inspector and the non-Inspector case.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(window);
                    }
                    if (!isMessageWindow)
                    {
                        // Otherwise OUTLOOK.exe is started with /recycle. After waiting
                        // arg.WaitFor milliseconds, the active explorer is activated; a null arg
                        // throws here and is caught below.
                        Process.Start(OUTLOOK_EXE, "/recycle");
                        System.Threading.Thread.Sleep(arg.WaitFor);
                        _contextManager.OutlookApplication.ActiveExplorer().Activate();
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, and the method still returns true.
                    Logger.Instance.Error(nameof(ActivateOutlookApp), ex);
                }
            });

            return true;
        }

        [ClientMethod]
        public void WriteLog(ClientLogPayload payload)
        {
            // A null payload still writes an entry, with empty type and message.
            Logger.Instance.Info(nameof(WriteLog), $"[{payload?.Type}] {payload?.Message}");
        }

        [ClientMethod]
        public void OpenOAuthPage(dynamic arg)
        {
            var oAuthUri = (string) arg.oAuthUri;
            if (oAuthUri != null)
            {
                // A null oAuthUri is ignored and no login view opens.
                _contextManager.MainPaneControl.ShowLogIn(oAuthUri);
            }
        }

        [ClientMethod]
        public void ShowMessage(dynamic arg)
        {
            var body = (string) arg.body;
            if (body != null)
            {
                // The title may be null; only a missing body skips the alert.
                var title = (string) arg.title;
                _contextManager.MainPaneControl.Alert(body, title);
            }
        }

        [ClientMethod]
        public async Task<dynamic> ShowIncomingCallNotification(NotificationPayload arg)
        {
            // Returns an ID wrapping the payload's Tag, or null when no payload was sent. Any Icon
            // from the caller is replaced by the app icon path. After a 200 ms delay the
            // notification is raised; with no NotificationManager nothing is shown, but the ID is
            // still returned.
            return await Task.Run<ID<string>>(async () =>
            {
                if (arg != null)
                {
                    arg.Icon = _contextManager.SettingHub.Paths.GetAppIconFilePath();
                    await Task.Delay(200);
                    _contextManager.NotificationManager?.Notify(arg);
                    return new ID<string>(arg.Tag);
                }

                return null;
            });
        }

        [ClientMethod]
        public void CloseNotification(dynamic arg)
        {
            // Blank or whitespace ids are ignored.
            var id = (string) arg.id;
            if (!string.IsNullOrWhiteSpace(id))
            {
                _contextManager.NotificationManager?.Dismiss(id);
            }
        }

        [ClientMethod]
        public async Task<IEnumerable<ContactPresenceModel>> GetPresences(GetPresencesPayload payload)
        {
            // ToList materialises the presences on the worker thread, so enumeration does not
            // happen later on the caller. A null payload passes null emails.
            return await Task.Run(() => _contextManager.OutlookPresenceManager
                .GetPresences(payload?.Emails)
                .ToList());
        }

        [ClientMethod]
        public void OpenComposeEmailWindow(dynamic arg)
        {
            // The mail item is created and displayed on the pane's UI thread; this method returns
            // before that work runs.
            _contextManager.MainPaneControl.SafeBeginInvoke(() =>
            {
                Microsoft.Office.Interop.Outlook.MailItem email = _contextManager.OutlookApplication.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);
                email.To = (string) arg.email;
                email.Display();
            });
        }

        [ClientMethod]
        public void CollapseOrExpendPane(dynamic args)
        {
            var collapsed = (bool) args.collapsed;
            _contextManager.MainPaneControl.CollapseOrExpand(collapsed);
        }

        [ClientMethod]
        public void OpenUrlInSystemBrowser(dynamic args)
        {
            var url = (string) args.url;
            // Only absolute http or https URLs are opened. Relative URLs and other schemes such as
            // mailto: or file: are silently dropped.
            if (url != null
                && Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
        }

        [ClientMethod]
        public void FetchAllContacts(FetchContactsSchedulerPayload args)
        {
            // The callback may be null, so receiver uses a null-conditional invoke and reporting
            // becomes a no-op.
            var callback = args.GetCallbackFunction();

            void receiver(FetchContactsStatus status, IEnumerable<ContactModel> contacts)
            {
                // The status is sent as the string form of its attached value, paired with the
                // page of contacts or null.
                callback?.Invoke(new CTR<string, IEnumerable<ContactModel>>(status.GetAttachedValue().ToString(), contacts));
            }

            // Defaults to true both when the setting is absent and when the lookup yields null.
            var loadContact = _contextManager.SettingHub.PluginSettings.TryGetCustomSetting(x => x.loadContacts, true) ?? true;

            // With loading disabled, the caller gets a single Finished with null contacts and no
            // Paging.
            if (!loadContact)
            {
                receiver(FetchContactsStatus.Finished, null);
                return;
            }
            // IsFreshReloadRequired picks the first argument of LoadContactsAsync; the two
            // branches are otherwise identical. Each page is reported as Paging, then Finished or
            // Error when the load task completes. This method returns before loading ends.
            if (_contextManager.OutlookContactManager.IsFreshReloadRequired())
            {
                _contextManager.OutlookContactManager.LoadContactsAsync(true, contacts => { receiver(FetchContactsStatus.Paging, contacts); }
            ).ContinueWith(task =>
            {
                // Exception is set only for a faulted task, so a cancelled load is reported as
                // Finished.
                if (task.Exception != null)
                {
                    receiver(FetchContactsStatus.Error, null);
                }
                else
                {
                    receiver(FetchContactsStatus.Finished, null);
                }
            });
            }
            else {
                _contextManager.OutlookContactManager.LoadContactsAsync(false, contacts => { receiver(FetchContactsStatus.Paging, contacts); }
            ).ContinueWith(task =>
            {
                if (task.Exception != null)
                {
                    receiver(FetchContactsStatus.Error, null);
                }
                else
                {
                    receiver(FetchContactsStatus.Finished, null);
                }
            });
            }
        }

        [ClientMethod]
        public bool IsMeetingClientInstalled()
        {
            // The registry key comes from branding, unlike the soft-phone checks below which take
            // it from the payload.
            return TelraRioManager.GetIsMeetingClientInstalled(_contextManager.SettingHub.Branding.brandConfig.winMeetingRegistryKey);
        }

        [ClientMethod]
        public async Task<BackendSettingsResponseModel> GetBackendSettings()
        {
            return await Task.Run(() =>
            {
                var branding = _contextManager.SettingHub.Branding;
                var currentFeatures = _contextManager.ContactCardBinder.GetContactCardFeaturesBinding(branding.brandConfig.code);
                var currentUserName = GetCurrentOutlookUserName();

                // HasNewUpdate is false when no UpdateController exists. The locale is the culture
                // of the worker thread running this lambda, lower-cased, so "en-US" becomes
                // "en-us".
                return new BackendSettingsResponseModel
                {
                    CurrentUserName = currentUserName,
                    ContactCardFeatures = currentFeatures,
                    HasNewUpdate = _contextManager.MainPaneControl.UpdateController?.IsNewVersionApplicable() ?? false,
                    IsMeetingClientInstalled = TelraRioManager.GetIsMeetingClientInstalled(branding.brandConfig.winMeetingRegistryKey),
                    OutlookLocale = System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToLower(),
                    OutlookVersion = _contextManager.OutlookInfo.OutlookVersion,
                    OutlookArchitecture = _contextManager.OutlookInfo.IsX64Outlook.ToBitness().ToString(),
                };
            });
        }

        private string GetCurrentOutlookUserName()
        {
            try
            {
                var app = _contextManager.OutlookApplication;
                // Returns an empty string when there is no session or current user, or when the
                // COM access throws.
                return app.Session != null && app.Session.CurrentUser != null
                    ? app.Session.CurrentUser.Name
                    : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        [ClientMethod]
        public async Task<BackendSettingsResponseModel> ToggleContactCardFeature(ToggleContactCardFeatureRequestPayload args)
        {
            return await Task.Run(async () =>
            {
                var branding = _contextManager.SettingHub.Branding;
                // When the app is not the default IM app, the user is asked with the caller's
                // warning text. On Yes the app is made default, the feature is toggled, and
                // Outlook is quit and restarted. On No nothing changes. Either way fresh settings
                // are returned.
                if (!_contextManager.ContactCardBinder.IsRCIMDefaultIMApp())
                {
                    var warningMsg = args.TakeBackDefaultIMAppWarningMessage;
                    var rs = MessageBox.Show(_contextManager.MainPaneControl, warningMsg, branding.brandConfig.appName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    if (rs == DialogResult.Yes)
                    {
                        _contextManager.ContactCardBinder
                            .SetRCIMAsDefaultIM()
                            .ToggleContactCardFeature(args.Feature,
                                args.IsOn ? ContactCardFeatureStatus.On : ContactCardFeatureStatus.Off,
                                branding.brandConfig.code);
                        _contextManager.OutlookApplication.Quit();
                        Process.Start(OUTLOOK_EXE);
                    }
                }
                else
                {
                    _contextManager.ContactCardBinder.ToggleContactCardFeature(args.Feature,
                        args.IsOn ? ContactCardFeatureStatus.On : ContactCardFeatureStatus.Off,
                        branding.brandConfig.code);
                    // Other brands are notified only in this branch; a null messenger is replaced
                    // by a completed task.
                    await (_contextManager.PluginCommunicationMessenger?.NotifyOtherBrandBackendSettingsChanged() ?? Task.CompletedTask);
                }

                // Re-reads everything, so the result reflects the toggle just applied.
                return await GetBackendSettings();
            });
        }

        [ClientMethod]
        public async Task<bool> LaunchWinMeetingClient(LaunchMeetingClientFromCTIPayload args)
        {
            // Url is read before Task.Run, so a null payload throws on the calling thread.
            var url = args.Url;
            return await Task.Run(() =>
            {
                var registryKey = _contextManager.SettingHub.Branding.brandConfig.winMeetingRegistryKey;
                return TelraRioManager.LaunchMeetingClient(registryKey, url);
            });
        }

        [ClientMethod]
        public async Task<bool> OpenMeetingCreatingWindow(EditMeetingInOutlookCalendarRequestPayload args)
        {
            return await Task.Run(() =>
            {
                // A null payload yields false without touching the calendar.
                if (args == null)
                {
                    return false;
                }

                // Start and End are converted to local time; null values stay null.
                var meeting = new OutlookMeeting
                {
                    Subject = args.Subject,
                    Location = args.Location,
                    Body = args.Body,
                    End = args.End?.ToLocalTime(),
                    Repeat = args.Repeat,
                    ShowAsModal = args.ShowAsModal,
                    Start = args.Start?.ToLocalTime()
                };

                return _contextManager.OutlookCalendarManager.OpenCreateMeeting(meeting);
            });
        }

        [ClientMethod]
        public async Task<dynamic> ForwardIMConversation(ForwardIMConversationRequestPayload args)
        {
            return await Task.Run<dynamic>(() =>
            {
                dynamic result = null;
                try
                {
                    // Wraps the nullable result in OK, which holds null when no interaction
                    // manager exists. Exceptions become GRR(false, message) instead of
                    // propagating.
                    result = new OK<bool?>(_contextManager.ContactCardInteractionManager?.ForwardIMConversation(args?.ConversationMessage));
                }
                catch (Exception ex)
                {
                    result = new GRR<bool, string>(false, ex.Message);
                }
                return result;
            });
        }

        [ClientMethod]
        public async Task<bool> HandleWinSoftPhoneCommand(CallBySoftPhoneCTIPayload args)
        {
            // Registry key and command both come from the payload.
            return await Task.Run(() => TelraRioManager.InvokeSoftPhoneShellCommand(args.SoftPhoneShellCommandRegistryKey, args.Command));
        }

        [ClientMethod]
        public bool IsSoftPhoneInstalled(CallBySoftPhoneCTIPayload args)
        {
            return TelraRioManager.GetIsSoftPhoneInstalled(args.SoftPhoneShellCommandRegistryKey);
        }

        [ClientMethod]
        public void UpdateI18nLocalizations(UpdateLocalizationsRequestPayload request)
        {
            // The anonymous object is turned into a dictionary keyed by its property names, one
            // per localisation group.
            _contextManager.I18nHelper.UpdateLocalizations(new
            {
                RibbonLocalizations = request.RibbonLocalizations,
                UpdaterFormLocalizations = request.UpdaterFormLocalizations,
                BrowserUITextLocalizations = request.BrowserUITextLocalizations
            }.ToDictionary<string, Dictionary<string, string>>());
            // Ready mirrors the flag, and updates are checked only when it is true.
            _contextManager.MainPaneControl.MainCTIState.Ready = request.IsCTIReadyNotify;
            if (request.IsCTIReadyNotify)
            {
                _contextManager.MainPaneControl.CheckUpdates();
            }
        }

        [ClientMethod]
        public void NotifyCTIState(MainCTIStateChangedRequestPayload request)
        {
            // The pane's state is stored first, then the same state is forwarded to the
            // appointment manager.
            _contextManager.MainPaneControl.MainCTIState = request.State;
            _contextManager.OutlookAppointmentManager.ReceiveMainCTIState(request.State);
        }

        [ClientMethod]
        public async Task NotifyPanelResized(PaneResizedNotificationPayload request)
        {
            // Waits 500 ms before forwarding the resize, then passes the payload to the pane on a
            // pool thread.
            await Task.Delay(500);
            await Task.Run(() =>
            {
                this._contextManager.MainPaneControl.NotifyResized(request);
            });
        }

        [ClientMethod]
        public void ShowUpdateWindow()
        {
            // Asks the pane to show its new-release notification.
            _contextManager.MainPaneControl.ShowNewReleaseNotification();
        }

        [ClientMethod]
        public void ResponseDetectedMeeting(DetectedMeetingPayload payload)
        {
            // The three Response methods forward the client's meeting results to the appointment
            // manager unchanged.
            _contextManager.OutlookAppointmentManager.ReceiveDetectMeetingResult(payload);
        }

        [ClientMethod]
        public void ResponseScheduledMeeting(ScheduledMeetingPayload payload)
        {
            _contextManager.OutlookAppointmentManager.ReceiveScheduleMeetingResult(payload);
        }

        [ClientMethod]
        public void ResponseRemovedMeeting(RemovedMeetingPayload payload)
        {
            _contextManager.OutlookAppointmentManager.ReceiveRemoveMeetingResult(payload);
        }
    }
}
