/*
 * Reports the panel's current state and, optionally, its next one; a null NextState means none was
 * given.
 */
namespace GalsaRio.Panes.Cross
{
    using GalsaRio.Infrastructure.Interactions;

    public class PaneResizedNotificationPayload : ClientMethodAsyncRequestPayloadBase
    {
        public AddInPanelState State { get; set; }

        public AddInPanelState? NextState { get; set; }
    }
}
