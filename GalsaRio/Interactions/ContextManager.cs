/*
 * Keeps the add-in's shared objects (the Outlook process, application and window, the Outlook
 * managers, the browser host, panes and messengers) in one place, so code handed a ContextManager
 * can reach all of them. The settable references stay null until something assigns them, for
 * example a callback passed to Use. The settings hub, translation helper and contact-card binder
 * are created with the instance and cannot be replaced.
 */
using System.Diagnostics;
using Microsoft.Office.Interop.Outlook;
using GalsaRio.BrowserHost;
using GalsaRio.OutlookLogics;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.Panes;
using GalsaRio.Settings;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace GalsaRio.Interactions
{
    public class ContextManager
    {

        /// <summary>
        /// Runs the registration callback against this instance and returns the same instance, so
        /// registrations can be chained; a null callback is skipped.
        /// </summary>
        public ContextManager Use(System.Action<ContextManager> dependencyRegister)
        {
            dependencyRegister?.Invoke(this);
            return this;
        }


        public Process OutlookProcess { get; set; }

        public Application OutlookApplication { get; set; }

        public object OutlookMainWindow { get; set; }

        public OutlookAppInfo OutlookInfo { get; set; }

        public OutlookContactManager OutlookContactManager { get; set; }

        public OutlookCalendarManager OutlookCalendarManager { get; set; }

        public OutlookEmailManager OutlookEmailManager { get; set; }

        public OutlookPresenceManager OutlookPresenceManager { get; set; }

        public IBrowserHost BrowserHost { get; set; }

        public MainPaneControl MainPaneControl { get; set; }

        public OutlookAppointmentManager OutlookAppointmentManager { get; set; }

        public PluginCommunicationMessenger PluginCommunicationMessenger { get; set; }

        public ContactCardInteractionManager ContactCardInteractionManager { get; set; }

        public NotificationManager NotificationManager { get; set; }

        /// <summary>
        /// Created once per instance and get-only, so every holder of this context shares one
        /// settings hub, translation helper and binder.
        /// </summary>
        public SettingHub SettingHub { get; } = new SettingHub();

        public I18nHelper I18nHelper { get;  } = new I18nHelper();

        public actions.ContactCardBinder ContactCardBinder { get; } = new actions.ContactCardBinder();

    }
}
