/*
 * Sends notification requests to another process over named message channels and raises the
 * responses that come back. Each request method serializes its argument, or uses the raw tag, and
 * publishes it on a channel named after that member. The constructor opens one subscriber on the
 * NotificationEvents channel and turns its JSON messages into this class's NotificationEvents
 * event. Both ends build channel names with GetMemberChannel, so they must share the brand app id.
 */
using System;

using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.IPC;
using GalsaRio.Notification.Models;

using Newtonsoft.Json;

namespace GalsaRio.Notification.Interactions
{
    public class NotificationPublisher : INotification, IDisposable
    {
        private readonly string _brandAppId;

        private IMessageSubscriber _eventsSubscriber;

        /// <summary>
        /// Example: brand app id "App" and member "Notify" give "App.Notification.Notify";
        /// NotificationSubscriber calls this same method, so the names on both ends match.
        /// </summary>
        public static string GetMemberChannel(string brandAppId, string memberName)
        {
            return $"{brandAppId}.Notification.{memberName}";
        }

        public NotificationPublisher(string brandAppId)
        {
            _brandAppId = brandAppId;
            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            // The event's own name becomes the channel member, matching
            // nameof(INotification.NotificationEvents) on the subscriber side.
            string memberName = nameof(NotificationEvents);
            string channel = GetMemberChannel(_brandAppId, memberName);
            _eventsSubscriber = new DefaultMessageSubscriber(channel);
            _eventsSubscriber.Subscribe(json =>
            {
                var args = JsonConvert.DeserializeObject<NotificationEventArgs>(json);
                Logger.Instance.Info("Response", $"{args.ResponseType.ToString()} {args.Payload.Tag}");
                NotificationEvents?.Invoke(args);
            });
        }

        public event NotificationEvents NotificationEvents;

        public async void Notify(NotificationPayload payload)
        {
            string memberName = nameof(Notify);
            var publisher = new DefaultMessagePublisher(GetMemberChannel(_brandAppId, memberName));
            string content = JsonConvert.SerializeObject(payload);
            Logger.Instance.Info($"Request {memberName}", payload.Tag);
            await publisher.PublishAsync(content);
        }

        public async void Dismiss(string tag)
        {
            string memberName = nameof(Dismiss);
            var publisher = new DefaultMessagePublisher(GetMemberChannel(_brandAppId, memberName));
            Logger.Instance.Info($"Request {memberName}", tag);
            await publisher.PublishAsync(tag);
        }

        public async void DismissAll()
        {
            string memberName = nameof(DismissAll);
            var publisher = new DefaultMessagePublisher(GetMemberChannel(_brandAppId, memberName));
            Logger.Instance.Info($"Request {memberName}", (string)null);
            // DismissAll takes no argument, so an empty string is published as the message body.
            await publisher.PublishAsync(string.Empty);
        }

        public void Dispose()
        {
            if (_eventsSubscriber is IDisposable subscriber)
            {
                subscriber.Dispose();
                // Nulling the field makes a second Dispose call a no-op, because null fails the
                // IDisposable pattern check.
                _eventsSubscriber = null;
            }
        }
    }
}
