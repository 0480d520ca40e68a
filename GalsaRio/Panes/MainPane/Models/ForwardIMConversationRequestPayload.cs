/*
 * Request payload wrapping one StartConversationMessage for forwarding an IM conversation.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.IM.Interaction.Messages;
    using GalsaRio.Infrastructure.Interactions;

    public class ForwardIMConversationRequestPayload : ClientMethodAsyncRequestPayloadBase
    {
        public StartConversationMessage ConversationMessage { get; set; }
    }
}
