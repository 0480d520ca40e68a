/*
 * Payload holding a log message and its type, both plain strings.
 */
namespace GalsaRio.Panes.Cross
{
    using GalsaRio.Infrastructure.Interactions;

    public class ClientLogPayload: ClientMethodAsyncRequestPayloadBase
    {
        public string Message { get; set; }

        public string Type { get; set; }
    }
}
