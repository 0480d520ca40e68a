/*
 * Holds the display strings for the ribbon and context-menu items: call and SMS menus, schedule,
 * edit and remove meeting labels with their screen tips and super tips, waiting and confirmation
 * texts, and a failure message. Each is a plain settable string with no default.
 */
namespace GalsaRio.RibbonExtensions
{
    public class RibbonLocalizations
    {
        public string CallMenu { get; set; }
        public string SmsMenu { get; set; }
        public string ScheduleMeeting { get; set; }
        public string ScheduleMeetingScreenTip { get; set; }
        public string ScheduleMeetingSuperTip { get; set; }
        public string ScheduleMeetingWaiting { get; set; }
        public string EditMeeting { get; set; }
        public string EditMeetingScreenTip { get; set; }
        public string EditMeetingSuperTip { get; set; }
        public string RemoveMeeting { get; set; }
        public string RemoveMeetingScreenTip { get; set; }
        public string RemoveMeetingSuperTip { get; set; }
        public string RemoveMeetingConfirmation { get; set; }
        public string RemoveMeetingWaiting { get; set; }
        public string FailedMessage { get; set; }
    }
}
