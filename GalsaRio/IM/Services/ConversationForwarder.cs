using System.Diagnostics;
using System.Linq;
using GalsaRio.IM.Interaction.Messages;

namespace GalsaRio.IM.Services
{
    /// <summary>
    /// Hands a conversation to another IM client.
    /// </summary>
    public abstract class ConversationForwarder
    {
        public abstract void Forward(StartConversationMessage message);
    }

    /// <summary>
    /// Hands an IM conversation to the IM client this provider replaces, through the im: URI of
    /// its contacts.
    /// </summary>
    public class LyncConversationForwarder : ConversationForwarder
    {
        /// <summary>
        /// For example, "sip:a@x" and "b@x" give "im:&lt;sip:a@x&gt;&lt;sip:b@x&gt;".
        /// </summary>
        public static string GetConversationUri(StartConversationMessage message)
        {
            var contacts = (message?.Contacts ?? new string[0])
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.StartsWith("sip:") ? x : "sip:" + x);
            return "im:" + string.Concat(contacts.Select(x => $"<{x}>"));
        }

        public override void Forward(StartConversationMessage message)
        {
            if (message?.Mode == ConversationMode.IM && message.Contacts?.Length > 0)
            {
                Process.Start(GetConversationUri(message));
            }
        }
    }
}
