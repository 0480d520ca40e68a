/*
 * Request to show the panel; a flag asks for its default width.
 */
namespace GalsaRio.Panes.Cross
{
    using GalsaRio.Infrastructure.Interactions;

    public class ShowPanelRequestPayload : ClientMethodAsyncRequestPayloadBase
    {
        public bool OpenDefaultWidth { get; set; }
    }
}
