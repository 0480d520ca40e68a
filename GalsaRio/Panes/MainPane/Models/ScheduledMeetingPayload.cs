/*
 * Payload for a scheduled meeting: trigger, error message, meeting id, subject, location and body,
 * all strings with no checks.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure.Interactions;

    public class ScheduledMeetingPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string Trigger { get; set; }

        public string ErrorMessage { get; set; }

        public string MeetingId { get; set; }

        public string Subject { get; set; }

        public string Location { get; set; }

        public string Body { get; set; }
    }
}
