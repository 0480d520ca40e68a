/*
 * Connects the meeting buttons on the ribbon of appointment inspectors to the main pane's meeting
 * operations, keeping one AppointmentState per Inspector. Ribbon visibility, enabled and click
 * callbacks get the state for their inspector from InitializeAppointmentState. Each state's
 * trigger string is sent with every proxy call and matched when results return through the Receive
 * methods. The latest main CTI state, pushed in by ReceiveMainCTIState, decides whether buttons
 * are enabled and what a click does. A login change refreshes the ribbon, drops task panes or
 * opens the scheduler pane. GetAppointment and SetAppointment read and write an appointment by
 * state id.
 */
using Microsoft.Office.Interop.Outlook;
using GalsaRio.Forms;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.Win32;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.Panes;
using GalsaRio.Panes.MainPane;
using GalsaRio.Panes.MainPane.Models;
using GalsaRio.Panes.SchedulerPane.Models;
using GalsaRio.RibbonExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GalsaRio.Interactions
{
    public partial class OutlookAppointmentManager
    {
        private readonly ContextManager _contextManager;
        private readonly OutlookRibbonExtensibilityObject _ribbonExtension;
        /// <summary>
        /// Keyed by Inspector; Inspector_Close disposes an entry and then removes it.
        /// </summary>
        private readonly Dictionary<Inspector, AppointmentState> _appointmentStates;

        /// <summary>
        /// Stays null until the first ReceiveMainCTIState. The ribbon handlers treat null as "CTI
        /// not loaded".
        /// </summary>
        private MainCTIState _mainCTIState;

        public OutlookAppointmentManager(ContextManager contextManager, OutlookRibbonExtensibilityObject ribbonExtension)
        {
            _contextManager = contextManager;
            _ribbonExtension = ribbonExtension;
            _appointmentStates = new Dictionary<Inspector, AppointmentState>();

            _ribbonExtension.OnMeetingButtonGetVisible += RibbonExtension_OnMeetingButtonGetVisible;
            _ribbonExtension.OnMeetingButtonGetEnabled += RibbonExtension_OnMeetingButtonGetEnabled;
            _ribbonExtension.OnMeetingButtonClick += RibbonExtension_OnMeetingButtonClick;
        }

        public void ReceiveMainCTIState(MainCTIState ctiState)
        {
            // decide if ribbon should refresh state
            MainCTIState oldCTIState = _mainCTIState;
            _mainCTIState = ctiState;
            // With no previous state, each oldCTIState?.X is null and differs from any bool, so
            // the first state received always refreshes the ribbon.
            if (oldCTIState?.IsLoading != ctiState.IsLoading
                || oldCTIState?.LoggedIn != ctiState.LoggedIn
                || oldCTIState?.HasMeetingPermission != ctiState.HasMeetingPermission)
            {
                _ribbonExtension.Refresh();
            }

            // dispose state while logout
            if (oldCTIState?.LoggedIn != ctiState.LoggedIn && !ctiState.LoggedIn)
            {
                // Runs only on a change to logged out, including a first state with LoggedIn
                // false. Meeting ids and message forms survive; only panes go.
                foreach (var stateItem in _appointmentStates)
                {
                    // dispose task pane only, keep state and message form
                    stateItem.Value.DisposePane();
                }
            }

            // show pane while login success
            if (oldCTIState?.LoggedIn == ctiState.LoggedIn 
                && oldCTIState?.IsRcVideo == ctiState.IsRcVideo
                && oldCTIState?.LoggedInTrigger == ctiState.LoggedInTrigger)
            {
                // ignored
            }
            else if (ctiState.LoggedIn && ctiState.IsRcVideo && !string.IsNullOrEmpty(ctiState.LoggedInTrigger))
            {
                // Only the state whose trigger matches LoggedInTrigger opens its pane. Example: a
                // click while logged out calls PopSignIn with "apmt-1a2b3c4d"; when login arrives
                // with IsRcVideo and that trigger, that appointment's pane opens. An unchanged
                // repeat of the same state does nothing.
                var state = _appointmentStates.Values.FirstOrDefault(x => x.MatchTrigger(ctiState.LoggedInTrigger));
                if (state != null)
                {
                    state.InitPane();
                }
            }
        }

        /// <summary>
        /// Handles the reply to DetectMeeting sent from a Schedule click; results whose trigger
        /// matches no state are ignored. On error it shows a failure and logs. Otherwise the
        /// meeting id is stored, and a found id offers removal while no id schedules a new meeting.
        /// </summary>
        public void ReceiveDetectMeetingResult(DetectedMeetingPayload payload)
        {
            AppointmentState state = _appointmentStates.Values.FirstOrDefault(x => x.MatchTrigger(payload.Trigger));
            if (state != null)
            {
                I18nAccessor<RibbonLocalizations> i18n = _contextManager.I18nHelper.GetAccessor<RibbonLocalizations>();
                if (!string.IsNullOrEmpty(payload.ErrorMessage))
                {
                    state.MessageForm.ShowMessage(i18n.Localizations.FailedMessage);
                    Logger.Instance.Error(nameof(ReceiveDetectMeetingResult), payload.ErrorMessage);
                    return;
                }

                state.MeetingId = payload.MeetingId;
                _ribbonExtension.Refresh();

                if (!string.IsNullOrWhiteSpace(state.MeetingId))
                {
                    // for edit meeting
                    var removeMeetingButton = new Button()
                    {
                        AutoSize = true,
                        TabStop = false,
                        UseVisualStyleBackColor = true,
                        Name = "btnRemoveMeeting",
                        Dock = DockStyle.Right,
                        Text = i18n.Localizations.RemoveMeeting,
                    };
                    // The button disables itself so only one removal request goes out.
                    // ReceiveRemoveMeetingResult later closes the form or shows a failure.
                    removeMeetingButton.Click += (s, ev) =>
                    {
                        removeMeetingButton.Enabled = false;
                        state.MessageForm.MessageLabel.Text = i18n.Localizations.RemoveMeetingWaiting;
                        _contextManager.MainPaneControl.MainCTIProxy.RemoveMeeting(state.Trigger, state.MeetingId, state.Appointment.Location, state.Appointment.Body);
                    };

                    state.MessageForm.Reset();
                    state.MessageForm.MessageLabel.Text = i18n.Localizations.RemoveMeetingConfirmation;
                    state.MessageForm.ButtonsBar.Controls.Add(removeMeetingButton);
                    state.MessageForm.ShowDialog();
                }
                else
                {
                    // for create meeting
                    _contextManager.MainPaneControl.MainCTIProxy.ScheduleMeeting(
                        state.Trigger,
                        state.Appointment.Subject,
                        state.Appointment.Location,
                        state.Appointment.Body,
                        state.Appointment.StartUTC.ToString("yyyy-MM-ddTHH:mm:ss"),
                        state.Appointment.EndUTC.ToString("yyyy-MM-ddTHH:mm:ss"));

                    // The waiting message stays until ReceiveScheduleMeetingResult closes the form
                    // or replaces it with a failure.
                    state.MessageForm.ShowMessage(i18n.Localizations.ScheduleMeetingWaiting);
                }
            }
        }

        /// <summary>
        /// A successful schedule writes subject, location, body and meeting id back. The refresh
        /// then makes the Edit and Remove buttons visible, because visibility follows MeetingId.
        /// </summary>
        public void ReceiveScheduleMeetingResult(ScheduledMeetingPayload payload)
        {
            AppointmentState state = _appointmentStates.Values.FirstOrDefault(x => x.MatchTrigger(payload.Trigger));
            if (state != null)
            {
                I18nAccessor<RibbonLocalizations> i18n = _contextManager.I18nHelper.GetAccessor<RibbonLocalizations>();
                if (!string.IsNullOrEmpty(payload.ErrorMessage))
                {
                    state.MessageForm.ShowMessage(i18n.Localizations.FailedMessage);
                    Logger.Instance.Error(nameof(ReceiveScheduleMeetingResult), payload.ErrorMessage);
                    return;
                }

                state.Appointment.Subject = payload.Subject;
                // SetLocation first writes a single space, then sets the real location after about
                // 100 ms.
                state.Appointment.SetLocation(payload.Location);
                state.Appointment.Body = payload.Body;
                state.MeetingId = payload.MeetingId;
                _ribbonExtension.Refresh();

                state.MessageForm.Close();
            }
        }

        /// <summary>
        /// Clearing MeetingId hides the Edit and Remove buttons after the refresh.
        /// </summary>
        public void ReceiveRemoveMeetingResult(RemovedMeetingPayload payload)
        {
            AppointmentState state = _appointmentStates.Values.FirstOrDefault(x => x.MatchTrigger(payload.Trigger));
            if (state != null)
            {
                I18nAccessor<RibbonLocalizations> i18n = _contextManager.I18nHelper.GetAccessor<RibbonLocalizations>();
                if (!string.IsNullOrEmpty(payload.ErrorMessage))
                {
                    state.MessageForm.ShowMessage(i18n.Localizations.FailedMessage);
                    Logger.Instance.Error(nameof(ReceiveRemoveMeetingResult), payload.ErrorMessage);
                    return;
                }

                state.Appointment.SetLocation(payload.Location);
                state.Appointment.Body = payload.Body;
                state.MeetingId = null;
                _ribbonExtension.Refresh();

                state.MessageForm.Close();
            }
        }

        /// <summary>
        /// StateId is matched exactly and case-sensitively, unlike MatchTrigger; returns null when
        /// no state has that id.
        /// </summary>
        public AppointmentPayload GetAppointment(string stateId)
        {
            AppointmentState state = _appointmentStates.Values.FirstOrDefault(x => x.StateId == stateId);
            if (state != null)
            {
                return new AppointmentPayload()
                {
                    Subject = state.Appointment.Subject,
                    Location = state.Appointment.Location,
                    Body = state.Appointment.Body,
                    StartUTC = state.Appointment.StartUTC,
                    EndUTC = state.Appointment.EndUTC,
                };
            }
            return null;
        }

        /// <summary>
        /// Subject, Location and Body are always assigned from the payload; start and end change
        /// only when supplied. Unknown ids are ignored.
        /// </summary>
        public void SetAppointment(string stateId, AppointmentPayload payload)
        {
            AppointmentState state = _appointmentStates.Values.FirstOrDefault(x => x.StateId == stateId);
            if (state != null)
            {
                state.Appointment.Subject = payload.Subject;
                state.Appointment.SetLocation(payload.Location);
                state.Appointment.Body = payload.Body;

                if (payload.StartUTC.HasValue)
                {
                    state.Appointment.StartUTC = payload.StartUTC.Value;
                }
                if (payload.EndUTC.HasValue)
                {
                    state.Appointment.EndUTC = payload.EndUTC.Value;
                }
            }
        }

        /// <summary>
        /// Disposes the state before removing it, which releases its message form and pane.
        /// </summary>
        private void Inspector_Close(Inspector inspector)
        {
            if (_appointmentStates.ContainsKey(inspector))
            {
                _appointmentStates[inspector].Dispose();
                _appointmentStates.Remove(inspector);
            }
        }

        /// <summary>
        /// Schedule is always visible. Edit and Remove are visible only when the state holds a
        /// non-whitespace MeetingId. Other tags are left as they are.
        /// </summary>
        private void RibbonExtension_OnMeetingButtonGetVisible(object sender, RibbonControlEventArgs e)
        {
            Inspector inspector = e.Control.Context as Inspector;
            bool hasMeetingId = !string.IsNullOrWhiteSpace(InitializeAppointmentState(inspector).MeetingId);
            switch (e.Control.Tag)
            {
                case nameof(RibbonLocalizations.ScheduleMeeting):
                    {
                        e.IsVisible = true;
                        break;
                    }
                case nameof(RibbonLocalizations.EditMeeting):
                case nameof(RibbonLocalizations.RemoveMeeting):
                    {
                        e.IsVisible = hasMeetingId;
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Buttons are disabled before any CTI state arrives and enabled while logged out, so a
        /// click can start sign-in. When logged in, they need meeting permission and no loading in
        /// progress.
        /// </summary>
        private void RibbonExtension_OnMeetingButtonGetEnabled(object sender, RibbonControlEventArgs e)
        {
            Inspector inspector = e.Control.Context as Inspector;
            InitializeAppointmentState(inspector);
            if (_mainCTIState == null)
            {
                e.IsEnabled = false;    // disable while cti not loaded
            }
            else if (!_mainCTIState.LoggedIn)
            {
                e.IsEnabled = true; // while not logged in
            }
            else
            {
                e.IsEnabled = _mainCTIState.HasMeetingPermission && !_mainCTIState.IsLoading;
            }
        }

        /// <summary>
        /// A click while logged out only starts sign-in with this state's trigger, which lets
        /// ReceiveMainCTIState open this pane after login. Schedule either opens the pane
        /// (IsRcVideo) or starts detection, whose result drives the next step. Remove asks for
        /// confirmation first.
        /// </summary>
        private void RibbonExtension_OnMeetingButtonClick(object sender, RibbonControlEventArgs e)
        {
            Inspector inspector = e.Control.Context as Inspector;
            AppointmentState state = InitializeAppointmentState(inspector);
            if (_mainCTIState == null)
            {
                // do nothing while cti not loaded
            }
            else if (!_mainCTIState.LoggedIn)
            {
                _contextManager.MainPaneControl.MainCTIProxy.PopSignIn(state.Trigger);
            }
            else if (e.Control.Tag == nameof(RibbonLocalizations.ScheduleMeeting))
            {
                if (_mainCTIState.IsRcVideo)
                {
                    state.InitPane();
                }
                else
                {
                    _contextManager.MainPaneControl.MainCTIProxy.DetectMeeting(state.Trigger, state.Appointment.Location, state.Appointment.Body);

                    I18nAccessor<RibbonLocalizations> i18n = _contextManager.I18nHelper.GetAccessor<RibbonLocalizations>();
                    state.MessageForm.ShowMessage(i18n.Localizations.ScheduleMeetingWaiting);
                }
            }
            else if (e.Control.Tag == nameof(RibbonLocalizations.EditMeeting))
            {
                // edit is not handled here
            }
            else if (e.Control.Tag == nameof(RibbonLocalizations.RemoveMeeting))
            {
                I18nAccessor<RibbonLocalizations> i18n = _contextManager.I18nHelper.GetAccessor<RibbonLocalizations>();
                string appName = _contextManager.SettingHub.Branding.brandConfig.appName;
                if (MessageBox.Show(i18n.Localizations.RemoveMeetingConfirmation, appName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    _contextManager.MainPaneControl.MainCTIProxy.RemoveMeeting(state.Trigger, state.MeetingId, state.Appointment.Location, state.Appointment.Body);
                    state.MessageForm.ShowMessage(i18n.Localizations.RemoveMeetingWaiting);
                }
            }
        }

        /// <summary>
        /// Per-inspector data: the appointment, its meeting id, a stable short id and a lazily
        /// created message form and scheduler pane.
        /// </summary>
        public class AppointmentState : IDisposable
        {
            private readonly ContextManager _contextManager;
            private readonly Inspector _outlookInspector;

            public const string Prefix = "apmt";

            private MessageForm _messageForm;

            public AppointmentState(ContextManager contextManager, Inspector inspector)
            {
                _contextManager = contextManager;
                _outlookInspector = inspector;
                Appointment = inspector.CurrentItem as AppointmentItem;
                // Hyphens are removed before taking the first 8 characters, so the id is always 8
                // hex digits, e.g. a GUID starting "1a2b3c4d-" gives "1a2b3c4d".
                StateId = Guid.NewGuid().ToString().Replace("-", string.Empty).Substring(0, 8);
            }

            /// <summary>
            /// Gets the inspector's native window handle through IOleWindow; the handle is passed
            /// to MessageForm.
            /// </summary>
            private static IntPtr GetPointer(Inspector inspector)
            {
                var oleWindow = inspector as IOleWindow;
                IntPtr window;
                oleWindow.GetWindow(out window);
                return window;
            }


            /// <summary>
            /// Each step runs once: creating the pane, setting up the task pane and setting up the
            /// browser. Showing the pane happens on every call. After DisposePane nulls
            /// SchedulerPane, the next call builds a new pane.
            /// </summary>
            public void InitPane()
            {
                if (SchedulerPane == null)
                {
                    SchedulerPane = new SchedulerPaneControl(_contextManager, StateId);
                }

                if (!SchedulerPane.IsTaskPaneInitialized)
                {
                    string appName = _contextManager.SettingHub.Branding.brandConfig.appName;
                    SchedulerPane.InitializeTaskPane(Globals.ThisAddIn.CustomTaskPanes, appName, _outlookInspector);
                }
                if (!SchedulerPane.IsBrowserInitialized)
                {
                    SchedulerPane.InitializeBrowser(_contextManager.BrowserHost);
                }

                SchedulerPane.RibbonShowPane();
            }

            public SchedulerPaneControl SchedulerPane
            {
                get;
                private set;
            }

            public AppointmentItem Appointment
            {
                get;
                private set;
            }

            public string StateId
            {
                get;
                private set;
            }

            public string MeetingId
            {
                get;
                set;
            }

            /// <summary>
            /// Example: StateId "1a2b3c4d" gives "apmt-1a2b3c4d".
            /// </summary>
            public string Trigger => $"{Prefix}-{StateId}";

            /// <summary>
            /// Splits on '-', finds the first part equal to "apmt" ignoring case, and requires the
            /// next part to equal StateId ignoring case. Example: "x-APMT-1A2B3C4D-y" matches state
            /// "1a2b3c4d". "apmt" with nothing after it, null or empty does not match.
            /// </summary>
            public bool MatchTrigger(string trigger)
            {
                if (string.IsNullOrEmpty(trigger))
                {
                    return false;
                }
                List<string> parts = trigger.Split('-').ToList();
                int index = parts.FindIndex(item => string.Equals(item, Prefix, StringComparison.OrdinalIgnoreCase));
                if (index == -1)
                {
                    return false;
                }
                return parts.Count > (index + 1) && string.Equals(parts[index + 1], StateId, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Reading this property creates the form on first access, owned by the inspector's
            /// window.
            /// </summary>
            public MessageForm MessageForm
            {
                get
                {
                    if (_messageForm == null)
                    {
                        var ptr = GetPointer(_outlookInspector);
                        _messageForm = new MessageForm(_contextManager.SettingHub, ptr);
                    }
                    return _messageForm;
                }
            }

            /// <summary>
            /// Releases the form and the pane; Inspector_Close calls this before dropping the
            /// entry.
            /// </summary>
            public void Dispose()
            {
                Appointment = null;

                if (_messageForm != null)
                {
                    _messageForm.Reset();
                    _messageForm.Close();
                    _messageForm.Dispose();
                    _messageForm = null;
                }

                DisposePane();
            }

            /// <summary>
            /// Disposes the browser controller, hides and disposes the pane and clears the property
            /// so InitPane can rebuild it. The message form is kept.
            /// </summary>
            public void DisposePane()
            {
                if (SchedulerPane != null)
                {
                    if (SchedulerPane.BrowserController != null)
                    {
                        SchedulerPane.BrowserController.Dispose();
                    }

                    SchedulerPane.HidePane();
                    SchedulerPane.Dispose();
                    SchedulerPane = null;
                }
            }
        }
    }
}
