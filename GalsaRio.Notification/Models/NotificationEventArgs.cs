/*
 * What a provider reports back for a notification: the original payload, how it ended, and extra
 * string values keyed by the names of NotificationEventArgsAdditional.
 */
using System.Collections.Generic;
using GalsaRio.Infrastructure;

namespace GalsaRio.Notification.Models
{
    public class NotificationEventArgs
    {
        public NotificationPayload Payload { get; set; }
        public NotificationResponseType ResponseType { get; set; }

        /// <summary>
        /// Starts empty and has no setter, so callers add entries instead of replacing the
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> Additionals { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The keys of Additionals, read by name.
        /// </summary>
        public enum NotificationEventArgsAdditional
        {
            Tag,
            Arguments,
            Group,
            DismissalReason,
            ErrorCode
        }
    }

    public enum NotificationResponseType
    {
        [Attach("failed")] Failed,
        [Attach("activated")] Activated,
        [Attach("dismissed")] Dismissed
    }
}
