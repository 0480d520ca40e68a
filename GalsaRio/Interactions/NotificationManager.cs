/*
 * Wraps a notification publisher, created for the branding app id, and a notification processor,
 * and relays the user's responses to notifications back to the main pane as JSON callbacks. Setup
 * must run before Notify, Dismiss or DismissAll, because it creates the publisher those methods
 * call. Setup also subscribes to the publisher's events and starts the processor, returning the
 * processor's start status. Dispose releases the publisher if it is disposable and shuts the
 * processor down.
 */
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.Processors;
using GalsaRio.Notification;
using GalsaRio.Notification.Interactions;
using GalsaRio.Notification.Models;
using GalsaRio.OutlookLogics;
using System;

namespace GalsaRio.Interactions
{
    public class NotificationManager : IDisposable
    {
        private readonly ContextManager _contextManager;

        private INotification _notification;
        private NotificationProcessor _processor;

        public NotificationManager(ContextManager contextManager)
        {
            _contextManager = contextManager;
        }

        public StartStatus Setup()
        {
            string appId = _contextManager.SettingHub.Branding.appId;
            _notification = new NotificationPublisher(appId);
            // The handler is attached before the processor starts.
            _notification.NotificationEvents += NotificationEventsHandler;

            string rootPath = _contextManager.SettingHub.Paths.AppRootPath();
            _processor = NotificationProcessor.Create(rootPath, _contextManager.SettingHub.BuildParameters.PriorAssemblyName);
            return _processor.Start();
        }

        public void Notify(NotificationPayload payload)
        {
            _notification.Notify(payload);
        }

        public void Dismiss(string tag)
        {
            _notification.Dismiss(tag);
        }

        public void DismissAll()
        {
            _notification.DismissAll();
        }

        /// <summary>
        /// Builds an args object that depends on the response. Activated sends the Tag and
        /// Arguments entries; Dismissed sends DismissalReason; Failed and any unknown type send
        /// ErrorCode. The dictionary keys are the enum member names taken from nameof.
        /// </summary>
        private void NotificationEventsHandler(NotificationEventArgs args)
        {
            object message;
            switch (args.ResponseType)
            {
                case NotificationResponseType.Activated:
                    message = new { activationArguments = args.Additionals[nameof(NotificationEventArgs.NotificationEventArgsAdditional.Tag)], userInput = args.Additionals[nameof(NotificationEventArgs.NotificationEventArgsAdditional.Arguments)], };
                    break;
                case NotificationResponseType.Dismissed:
                    message = new { reason = args.Additionals[nameof(NotificationEventArgs.NotificationEventArgsAdditional.DismissalReason)], };
                    break;
                case NotificationResponseType.Failed:
                default:
                    message = new { reason = args.Additionals[nameof(NotificationEventArgs.NotificationEventArgsAdditional.ErrorCode)], };
                    break;
            }

            // The callback name carries the payload tag, so a tag "abc" posts to
            // "handle_notification_response_abc". confId repeats the tag, and arguments is the
            // response type's attached value as a string.
            _contextManager.MainPaneControl.MainCTIProxy.PostCallback($"handle_notification_response_{args.Payload.Tag}", new
            {
                arguments = args.ResponseType.GetAttachedValue().ToStringEx(),
                confId = args.Payload.Tag,
                args = message,
            }.ToJson(Newtonsoft.Json.Formatting.None));
        }

        public void Dispose()
        {
            if (_notification is IDisposable disposable)
            {
                disposable.Dispose();
                // The field is cleared only when the publisher was disposable.
                _notification = null;
            }

            _processor?.Shutdown();
        }
    }
}
