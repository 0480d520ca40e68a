/*
 * Runs beside a real INotification provider and turns channel messages into calls on it. The
 * constructor opens one subscriber for each request channel (Notify, Dismiss, DismissAll) and
 * hooks the provider's event, whose arguments are serialized back on the NotificationEvents
 * channel for NotificationPublisher. Exceptions thrown by the provider are logged inside each
 * handler and not rethrown. Dispose unhooks the event before closing the subscribers.
 */
using System;

using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.IPC;
using GalsaRio.Notification.Models;

using Newtonsoft.Json;

namespace GalsaRio.Notification.Interactions
{
    public class NotificationSubscriber : IDisposable
    {
        private readonly string _brandAppId;
        private readonly INotification _provider;

        private IMessageSubscriber _notifySubscriber;
        private IMessageSubscriber _dismissSubscriber;
        private IMessageSubscriber _dismissAllSubscriber;

        public NotificationSubscriber(string brandAppId, INotification provider)
        {
            // Whitespace-only ids are rejected too, and both checks throw ArgumentNullException.
            if (string.IsNullOrWhiteSpace(brandAppId))
            {
                throw new ArgumentNullException(nameof(brandAppId));
            }
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            _brandAppId = brandAppId;
            _provider = provider;
            // The fields must be set before these calls, because each Subscribe method builds its
            // channel from _brandAppId and its handler calls _provider.
            SubscribeNotify();
            SubscribeDismiss();
            SubscribeDismissAll();

            _provider.NotificationEvents += NotificationEventsHandler;
        }

        private void SubscribeNotify()
        {
            // nameof on the interface member yields "Notify", the same string
            // NotificationPublisher gets from nameof(Notify), so both ends use one channel.
            string memberName = nameof(INotification.Notify);
            string channel = NotificationPublisher.GetMemberChannel(_brandAppId, memberName);
            _notifySubscriber = new DefaultMessageSubscriber(channel);
            _notifySubscriber.Subscribe(json =>
            {
                // Deserialization runs outside the try block, so only exceptions from the provider
                // call reach the Error log below.
                var args = JsonConvert.DeserializeObject<NotificationPayload>(json);
                string subject = $"Request {memberName}";
                Logger.Instance.Info(subject, args.Tag);
                try
                {
                    _provider.Notify(args);
                }
                catch (Exception exc)
                {
                    Logger.Instance.Error(subject, exc);
                }
            });
        }

        private void SubscribeDismiss()
        {
            string memberName = nameof(INotification.Dismiss);
            string channel = NotificationPublisher.GetMemberChannel(_brandAppId, memberName);
            _dismissSubscriber = new DefaultMessageSubscriber(channel);
            // Dismiss messages carry the raw tag string rather than JSON, matching what
            // NotificationPublisher.Dismiss publishes.
            _dismissSubscriber.Subscribe(tag =>
            {
                string subject = $"Request {memberName}";
                Logger.Instance.Info(subject, tag);
                try
                {
                    _provider.Dismiss(tag);
                }
                catch (Exception exc)
                {
                    Logger.Instance.Error(subject, exc);
                }
            });
        }

        private void SubscribeDismissAll()
        {
            string memberName = nameof(INotification.DismissAll);
            string channel = NotificationPublisher.GetMemberChannel(_brandAppId, memberName);
            _dismissAllSubscriber = new DefaultMessageSubscriber(channel);
            // The message body is ignored; any message on this channel triggers DismissAll.
            _dismissAllSubscriber.Subscribe(args =>
            {
                string subject = $"Request {memberName}";
                Logger.Instance.Info(subject, (string)null);
                try
                {
                    _provider.DismissAll();
                }
                catch (Exception exc)
                {
                    Logger.Instance.Error(subject, exc);
                }
            });
        }

        /// <summary>
        /// A new publisher is created for each event; the JSON carries the payload, response type
        /// and Additionals to NotificationPublisher, which raises them again as its own event.
        /// </summary>
        private async void NotificationEventsHandler(NotificationEventArgs args)
        {
            string memberName = nameof(INotification.NotificationEvents);
            string channel = NotificationPublisher.GetMemberChannel(_brandAppId, memberName);
            var publisher = new DefaultMessagePublisher(channel);
            string json = JsonConvert.SerializeObject(args);
            Logger.Instance.Info("Response", $"{args.ResponseType.ToString()} {args.Payload.Tag}");
            await publisher.PublishAsync(json);
        }

        public void Dispose()
        {
            // Unhooking first stops provider events from being published while the subscribers are
            // being torn down.
            _provider.NotificationEvents -= NotificationEventsHandler;

            if (_notifySubscriber is IDisposable notifySubscriber)
            {
                notifySubscriber.Dispose();
                _notifySubscriber = null;
            }
            if (_dismissSubscriber is IDisposable dismissSubscriber)
            {
                dismissSubscriber.Dispose();
                _dismissSubscriber = null;
            }
            if (_dismissAllSubscriber is IDisposable dismissAllSubscriber)
            {
                dismissAllSubscriber.Dispose();
                _dismissAllSubscriber = null;
            }
        }
    }
}
