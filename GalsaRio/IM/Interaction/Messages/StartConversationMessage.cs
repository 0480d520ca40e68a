using actions;

namespace GalsaRio.IM.Interaction.Messages
{
    public enum ConversationMode
    {
        Call,
        SMS,
        IM
    }

    /// <summary>
    /// A conversation the contact card asks to start: its mode, the feature it asks for and the
    /// contacts it is with.
    /// </summary>
    public class StartConversationMessage
    {
        public ConversationMode Mode { get; set; }

        public ContactCardFeatureType ContactCardFeature { get; set; }

        /// <summary>
        /// The contacts' addresses, such as "sip:ann@example.com".
        /// </summary>
        public string[] Contacts { get; set; }

        public bool RequireForwarding { get; set; }

        public StartConversationMessage SetRequireForwarding(bool requireForwarding)
        {
            RequireForwarding = requireForwarding;
            return this;
        }
    }
}
