/*
 * Receives UTF-8 string messages from a TinyIpc channel and passes them to a single callback. The
 * bus is opened in the constructor and stays open until Dispose, and Subscribe installs the
 * callback.
 */
using System;
using System.Text;
using TinyIpc.Messaging;

namespace GalsaRio.Infrastructure.IPC
{
    public class DefaultMessageSubscriber : IMessageSubscriber, IDisposable
    {
        private readonly TinyMessageBus _messageBus;
        private Action<string> _onMessageReceivedCallback;

        public DefaultMessageSubscriber(string channelName)
        {
            if (string.IsNullOrWhiteSpace(channelName))
            {
                throw new ArgumentNullException(nameof(channelName));
            }

            _messageBus = new TinyMessageBus(channelName);
        }

        void MessageBus_MessageReceived(object sender, TinyMessageReceivedEventArgs e)
        {
            // Messages that arrive before Subscribe, or while the callback is null, are dropped.
            _onMessageReceivedCallback?.Invoke(Encoding.UTF8.GetString(e.Message));
        }

        public void Subscribe(Action<string> callback)
        {
            // Detaching first keeps the handler attached only once, however often Subscribe is
            // called. The new callback replaces the previous one.
            _messageBus.MessageReceived -= MessageBus_MessageReceived;
            _onMessageReceivedCallback = callback;
            _messageBus.MessageReceived += MessageBus_MessageReceived;
        }

        public void Dispose()
        {
            _messageBus.MessageReceived -= MessageBus_MessageReceived;
            _messageBus.Dispose();
        }
    }
}
