/*
 * Contract for showing and dismissing notifications by tag, with an event reporting what happened
 * to each notification.
 */
using GalsaRio.Notification.Models;

namespace GalsaRio.Notification
{
    public delegate void NotificationEvents(NotificationEventArgs args);

    public interface INotification
    {
        event NotificationEvents NotificationEvents;

        void Notify(NotificationPayload payload);
        void Dismiss(string tag);

        void DismissAll();
    }
}
