/*
 * Request whose WaitFor is 800 unless a caller sets it.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure.Interactions;

    public class ActivateOutlookAppRequestPayload : ClientMethodAsyncRequestPayloadBase
    {
        public int WaitFor { get; set; } = 800;
    }
}
