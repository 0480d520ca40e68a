/*
 * Receives start-conversation requests from an IM client through a brand-specific subscriber and
 * routes each one either to another brand or to this brand's main pane. Setup starts and monitors
 * the IM processor, attaches the request handler to the subscriber and sets the default brand, so
 * no request is handled before Setup runs. Each request is deserialized, checked against this
 * brand's contact card feature bindings, given a forwarding flag when needed, and posted through
 * the main pane's proxy. Shutdown stops the processor, and ForwardIMConversation passes a message
 * straight to the conversation forwarder.
 */
using actions;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.IPC;
using GalsaRio.Infrastructure.Processors;
using GalsaRio.IM;
using GalsaRio.IM.Interaction;
using GalsaRio.IM.Interaction.Messages;
using GalsaRio.IM.Services;
using GalsaRio.OutlookLogics;
using GalsaRio.Settings;
using System;
using System.Threading.Tasks;

namespace GalsaRio.Interactions
{
    public class ContactCardInteractionManager
    {
        private readonly ContextManager _contextManager;
        private readonly IProcessor _imProcessor;
        private readonly ConversationForwarder _conversationMessageForwarder;
        private readonly BrandIMMessageSubscriber _imInteractionMessageSubscriber;
        private readonly ContactCardBinder _contactCardBinder;
        private readonly IBrandIMMessagePublisher _brandMessagePublisher;
        public ContactCardInteractionManager(ContextManager contextManager)
        {
            _contextManager = contextManager;
            // The processor is created from the application root path; Setup starts it and
            // Shutdown stops it.
            _imProcessor = IMProcessor.Create(_contextManager.SettingHub.Paths.AppRootPath());
            _conversationMessageForwarder = new LyncConversationForwarder();
            _imInteractionMessageSubscriber = new BrandIMMessageSubscriber(_contextManager.SettingHub.Branding.brandConfig.code);
            _contactCardBinder = new ContactCardBinder();
            _brandMessagePublisher = new BrandIMMessagePublisher();
        }

        public StartStatus Setup()
        {
            // Monitoring, the subscription and the default brand are set up whatever Start
            // returns; only the caller sees the status.
            var status = _imProcessor.Start();
            _imProcessor.Monitor();
            SetupIMInteraction();
            ContactCardBinder.SetRCIMDefaultBrand(_contextManager.SettingHub.Branding.brandConfig.code);
            return status;
        }

        private void SetupIMInteraction()
        {
            //Set IM client start conversation message handler
            _imInteractionMessageSubscriber.Subscribe(async request => 
            {
                // Any failure while routing a request is logged here and is not passed back to the
                // subscriber.
                try
                {
                    await PostContactCardInteractionRequest(request);
                }
                catch (Exception error)
                {
                    Logger.Instance.Error("PostContactCardInteractionRequest failed", error);
                } 
            });
        }

        /// <summary>
        /// Forwarding to another brand is checked first. Only when the request stays with this
        /// brand is the forwarding flag set and the request posted to the main pane.
        /// </summary>
        private async Task PostContactCardInteractionRequest(string request)
        {
            //Get custom contact card client settings
            var contactCardFeatures = _contactCardBinder.GetContactCardFeaturesBinding(_contextManager.SettingHub.Branding.brandConfig.code);
            //Get conversation request info from RCIM
            var interactionRequestModel = Newtonsoft.Json.JsonConvert.DeserializeObject<InterationRequest<StartConversationMessage>>(request);
            // Msg may be null; the null check below covers only the forwarding-flag step.
            var msg = interactionRequestModel.Message;
            //Check binding brand
            if (await HasForwardToOtherBrand(request, interactionRequestModel, contactCardFeatures))
            {
                return;
            }
            //Check whether custom contact card client settings enabled
            if (contactCardFeatures.ClickToDial != ContactCardFeatureStatus.Disabled || contactCardFeatures.ClickToSMS != ContactCardFeatureStatus.Disabled)
            {
                //If custom client setting disabled, discard unnecessary conversation start options
                if (msg != null)
                {
                    // Forwarding is required when the mode's own feature is not disabled.
                    msg.SetRequireForwarding((msg.Mode == ConversationMode.Call && contactCardFeatures.ClickToDial != ContactCardFeatureStatus.Disabled)
                    || (msg.Mode == ConversationMode.SMS && contactCardFeatures.ClickToSMS != ContactCardFeatureStatus.Disabled));
                    if (msg.RequireForwarding)
                    {
                        // Re-serializing is the only way the flag reaches the plugin; otherwise
                        // the original raw JSON is posted.
                        request = interactionRequestModel.ToJson(Newtonsoft.Json.Formatting.None);
                    }
                }
            }
            //Post message to the selected brand plugin
            _contextManager.MainPaneControl.MainCTIProxy.PostIMCommand(request);
        }

        /// <summary>
        /// Returns true only after publishing to a different brand. ClickToDial is checked before
        /// ClickToSMS. An empty or whitespace binding, or one equal to this brand's code under
        /// case-sensitive ordinal Equals, keeps the request local. Example: a ClickToSMS request
        /// with ClickToSMSBindTo "X" while this brand's code is "Y" is published to "X".
        /// </summary>
        private async Task<bool> HasForwardToOtherBrand(string rawMessage, InterationRequest<StartConversationMessage> interactionRequestModel, ContactCardFeaturesBinding contactCardFeatures)
        {
            //If bound to another brand, forward the message to that brand
            if (interactionRequestModel.Message.ContactCardFeature == ContactCardFeatureType.ClickToDial 
                && !string.IsNullOrWhiteSpace(contactCardFeatures.ClickToDialBindTo) && !contactCardFeatures.ClickToDialBindTo.Equals(_contextManager.SettingHub.Branding.brandConfig.code))
            {
                // The raw message goes out as received, without the forwarding flag.
                await _brandMessagePublisher.PublishToBrand(contactCardFeatures.ClickToDialBindTo, rawMessage);
                return true;
            }
            if (interactionRequestModel.Message.ContactCardFeature == ContactCardFeatureType.ClickToSMS
                && !string.IsNullOrWhiteSpace(contactCardFeatures.ClickToSMSBindTo) && !contactCardFeatures.ClickToSMSBindTo.Equals(_contextManager.SettingHub.Branding.brandConfig.code))
            {
                await _brandMessagePublisher.PublishToBrand(contactCardFeatures.ClickToSMSBindTo, rawMessage);
                return true;
            }
            return false;
        }

        public void Shutdown()
        {
            _imProcessor?.Shutdown();
        }
        /// <summary>
        /// forwards the conversation to the RC IM plugin.
        /// </summary>
        /// <param name="message">The start conversation message to forward.</param>
        /// <returns>True if a forwarder was available and the message was forwarded.</returns>
        public bool ForwardIMConversation(StartConversationMessage message)
        {
            // Status reports only that a forwarder existed and Forward was called, not the outcome
            // of the forward.
            bool status = false;
            if (_conversationMessageForwarder != null)
            {
                //Forward IM conversation to the IM plugin
                _conversationMessageForwarder.Forward(message);
                status = true;
            }
            return status;
        }
    }
}
