/*
 * Request to turn one contact card feature on or off, with warning text about taking back the
 * default IM app.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure.Interactions;
    using actions;

    public class ToggleContactCardFeatureRequestPayload : ClientMethodAsyncRequestPayloadBase
    {
        public ContactCardFeatureType Feature { get; set; }
        
        public bool IsOn { get; set; }

        public string TakeBackDefaultIMAppWarningMessage { get; set; }
    }
}
