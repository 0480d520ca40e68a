/*
 * Request data for one notification, serialized to JSON and sent on the Notify channel; Tag
 * identifies the notification for Dismiss and appears in the request and response logs.
 */
using GalsaRio.Infrastructure.Interactions;

namespace GalsaRio.Notification.Models
{
    public class NotificationPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string Icon { get; set; }
        public string Tag { get; set; }
        public string DefaultActionArguments { get; set; }
        /// <summary>
        /// Optional extra buttons, each with its own label, icon and argument string.
        /// </summary>
        public NotificationExtraButton[] ExtraButtons { get; set; }
        public int? Timeout { get; set; }
        public string BackgroundColor { get; set; }
        public string AvatarUrl { get; set; }
        public string ContactId { get; set; }
    }

    public class NotificationExtraButton
    {
        public string Text { get; set; }
        public string Icon { get; set; }
        public string Arguments { get; set; }
    }
}
