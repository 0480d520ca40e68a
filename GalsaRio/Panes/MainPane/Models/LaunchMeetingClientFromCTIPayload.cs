/*
 * Request carrying the URL from which to launch the meeting client.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure.Interactions;

    public class LaunchMeetingClientFromCTIPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string Url { get; set; }
    }
}
