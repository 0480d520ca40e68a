/*
 * Request carrying an array of email addresses to look up presences for.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure.Interactions;

    public class GetPresencesPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string[] Emails { get; set; }
    }
}
