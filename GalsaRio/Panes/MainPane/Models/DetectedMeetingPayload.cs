/*
 * Payload with a trigger, an error message and a meeting id for a detected meeting.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure.Interactions;

    public class DetectedMeetingPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string Trigger { get; set; }
        
        public string ErrorMessage { get; set; }

        public string MeetingId { get; set; }
    }
}
