// Replacement for the ToastNotifications library's shared contracts (not served by any registry
// here), with only the members the notification host calls.
using System;
using ToastNotifications.Share.ActionButtons;

namespace ToastNotifications.Share
{
    public interface IToastNotificationRepresenter
    {
        void ShowTwoLines(TwoLinesToastNotificationInfo info);

        void ShowIncomingCallNotification(IncomingCallNotificationInfo info);

        void Dismiss(string tag);

        void DismissAll();
    }

    public class TwoLinesToastNotificationInfo
    {
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string Tag { get; set; }
        public string FirstLineText { get; set; }
        public string SecondLineText { get; set; }
        public string IconImagePath { get; set; }
        public string BackgroundColor { get; set; }
        /// <summary>
        /// The arguments an activation of the notification itself reports.
        /// </summary>
        public string DefaultAction { get; set; }
        /// <summary>
        /// Milliseconds until the notification closes by itself; none or not positive keeps it.
        /// </summary>
        public int? Timeout { get; set; }
        public EventHandler<ToastActivatedEventArgs> Activated { get; set; }
        public EventHandler<ToastDismissedEventArgs> Dismissed { get; set; }
        public EventHandler<ToastFailedEventArgs> Failed { get; set; }
    }

    public class IncomingCallNotificationInfo : TwoLinesToastNotificationInfo
    {
        public ActionButton[] ActionButtons { get; set; }
        public bool ShowLeftSideImage { get; set; }
        public string AvatarUrl { get; set; }
    }

    public enum ToastDismissalReason
    {
        UserCanceled,
        ApplicationHidden,
        TimedOut
    }

    public class ToastActivatedEventArgs : EventArgs
    {
        public string Arguments { get; set; }
        public string Group { get; set; }
        public string Tag { get; set; }
    }

    public class ToastDismissedEventArgs : EventArgs
    {
        public ToastDismissalReason Reason { get; set; }
    }

    public class ToastFailedEventArgs : EventArgs
    {
        public Exception ErrorCode { get; set; }
    }
}

namespace ToastNotifications.Share.ActionButtons
{
    public class ActionButton
    {
        public string Content { get; set; }
        public string IconUrl { get; set; }
        public string Arguments { get; set; }
    }
}
