/*
 * Payload with a trigger, an error message, a location and a body for a removed meeting; it holds
 * no meeting id.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure.Interactions;

    public class RemovedMeetingPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string Trigger { get; set; }

        public string ErrorMessage { get; set; }

        public string Location { get; set; }

        public string Body { get; set; }
    }
}
