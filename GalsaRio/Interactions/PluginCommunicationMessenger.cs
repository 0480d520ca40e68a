/*
 * Lets instances of different brands tell each other that the contact card brand binding changed,
 * over one shared publish/subscribe channel. The constructor opens a publisher and a subscriber on
 * the same channel name and starts listening at once. NotifyOtherBrandBackendSettingsChanged
 * publishes an event tagged with this brand's code. MessageHandler skips events carrying its own
 * code, and for others fetches backend settings from the main pane and passes them to the CTI
 * proxy. Dispose releases the subscriber when it is disposable.
 */
using Newtonsoft.Json;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.IPC;
using GalsaRio.OutlookLogics;
using System;
using System.Threading.Tasks;

namespace GalsaRio.Interactions
{
    public class PluginCommunicationMessenger : IDisposable
    {
        /// <summary>
        /// Publisher and subscriber share this name; every brand must use the same value to hear
        /// each other.
        /// </summary>
        private const string COMMON_CHANNEL_NAME = "Brand_Communicatin_Channel";

        private readonly ContextManager _contextManager;
        private readonly IMessagePublisher _messagePublisher;
        private readonly IMessageSubscriber _messageSubscriber;

        public PluginCommunicationMessenger(ContextManager contextManager)
        {
            _contextManager = contextManager;

            _messagePublisher = new DefaultMessagePublisher(COMMON_CHANNEL_NAME);
            _messageSubscriber = new DefaultMessageSubscriber(COMMON_CHANNEL_NAME);
            _messageSubscriber.Subscribe(MessageHandler);
        }

        /// <summary>
        /// Async void means no caller can observe a failure, so everything is caught and logged
        /// here. Empty input and a null payload are ignored, and unknown event values fall through
        /// the switch.
        /// </summary>
        private async void MessageHandler(string jsonMessage)
        {
            if (string.IsNullOrWhiteSpace(jsonMessage)) return;
            try
            {
                var payload = JsonConvert.DeserializeObject<MessageBase>(jsonMessage);
                if (payload != null)
                {
                    switch (payload.Event)
                    {
                        case MessageEventType.BindContactCardBrandChanged:
                            // Messages this brand published itself are skipped by a case-sensitive
                            // code comparison, so only other brands reload settings.
                            if (payload.TriggerBrandCode != _contextManager.SettingHub.Branding.brandConfig.code)
                            {
                                // The settings are fetched first and then pushed to the proxy, in
                                // that order.
                                var backendSettings = await _contextManager.MainPaneControl.MainExports.GetBackendSettings();
                                _contextManager.MainPaneControl.MainCTIProxy.NotifyBackendSettingsChanged(backendSettings);
                            }
                            break;
                    }
                }
            }
            catch (Exception error)
            {
                Logger.Instance.Error("Communicating with other brand failed", error);
            }
        }

        public async Task NotifyOtherBrandBackendSettingsChanged()
        {
            var message = new MessageBase()
            {
                Event = MessageEventType.BindContactCardBrandChanged,
                TriggerBrandCode = _contextManager.SettingHub.Branding.brandConfig.code
            };
            // A publish failure is logged and not rethrown, so awaiting this method does not fault
            // on channel errors.
            try
            {
                await _messagePublisher.PublishAsync(message.ToJson(Newtonsoft.Json.Formatting.None));
            }
            catch (Exception error)
            {
                Logger.Instance.Error(string.Format("Send Message to Channel({0}) Failed", COMMON_CHANNEL_NAME), error);
            }
            
        }

        public void Dispose()
        {
            (_messageSubscriber as IDisposable)?.Dispose();
        }

        #region Message Models (Including Message of Events and Commands)

        public enum MessageEventType : int
        {
            BindContactCardBrandChanged = 0
        }

        /// <summary>
        /// Every channel message is deserialized into this shape; TriggerBrandCode identifies the
        /// sending brand.
        /// </summary>
        public class MessageBase
        {
            public MessageEventType Event { get; set; }

            public string TriggerBrandCode { get; set; }
        }

        #endregion
    }
}
