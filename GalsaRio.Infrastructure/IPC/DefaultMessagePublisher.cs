/*
 * Sends string messages as UTF-8 bytes over a TinyIpc named channel. Each publish opens a new
 * TinyMessageBus and disposes it after the publish task completes.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TinyIpc.Messaging;

namespace GalsaRio.Infrastructure.IPC
{
    public class DefaultMessagePublisher : IMessagePublisher
    {
        private string _channelName;

        public DefaultMessagePublisher(string channelName)
        {
            // Whitespace-only names are rejected too, with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(channelName))
            {
                throw new ArgumentNullException(nameof(channelName));
            }

            _channelName = channelName;
        }

        public async Task PublishAsync(string message)
        {
            using (var msgBus = new TinyMessageBus(_channelName))
            {
                await msgBus.PublishAsync(Encoding.UTF8.GetBytes(message));
            }
        }
    }
}
