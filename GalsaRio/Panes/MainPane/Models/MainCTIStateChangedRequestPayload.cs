/*
 * Notification payload wrapping one MainCTIState snapshot as its State.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure.Interactions;

    public class MainCTIStateChangedRequestPayload : ClientMethodAsyncRequestPayloadBase
    {
        public MainCTIState State { get; set; }
    }
}
