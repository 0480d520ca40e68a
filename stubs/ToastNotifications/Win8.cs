// Stand-in for Windows' own toast service (Windows 8 and later), which these machines lack:
// shown notifications are kept in a list, as the action center would hold them, until they are
// dismissed.
using System.Collections.Generic;
using System.Linq;
using ToastNotifications.Share;

namespace ToastNotifications.Win8
{
    public class ToastNotificationRepresenter : IToastNotificationRepresenter
    {
        public ToastNotificationRepresenter(string appId, string appName, string defaultIconFilePath)
        {
        }

        public List<TwoLinesToastNotificationInfo> Shown { get; } = new List<TwoLinesToastNotificationInfo>();

        public void ShowTwoLines(TwoLinesToastNotificationInfo info) => Shown.Add(info);

        public void ShowIncomingCallNotification(IncomingCallNotificationInfo info) => Shown.Add(info);

        public void Dismiss(string tag)
        {
            foreach (var info in Shown.Where(x => x.Tag == tag).ToList())
            {
                Hide(info);
            }
        }

        public void DismissAll()
        {
            foreach (var info in Shown.ToList())
            {
                Hide(info);
            }
        }

        private void Hide(TwoLinesToastNotificationInfo info)
        {
            Shown.Remove(info);
            info.Dismissed?.Invoke(this, new ToastDismissedEventArgs { Reason = ToastDismissalReason.ApplicationHidden });
        }
    }
}
