/*
 * A recording INotification provider sits behind a NotificationSubscriber, and a
 * NotificationPublisher on the same appId sends notify, dismiss and dismiss-all across the channel
 * to it. The provider logs each call it receives, and on Notify it raises an Activated response
 * that carries the payload's default arguments. That response must come back out of the
 * publisher's NotificationEvents. Both directions are read through blocking collections with
 * timeouts, so a lost message fails an assertion instead of hanging the test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GalsaRio.Notification;
using GalsaRio.Notification.Interactions;
using GalsaRio.Notification.Models;
using GalsaRio.Settings;
using Xunit;

namespace GalsaRio.Tests.Notification
{
    /// <summary>
    /// Tests in one xUnit collection never run at the same time, so the brand's notification
    /// channel is used by one test at a time.
    /// </summary>
    [Collection("notification channel")]
    public class NotificationChannelTests
    {
        private class RecordingProvider : INotification
        {
            /// <summary>
            /// A blocking collection lets the test wait, with a timeout, for calls from whatever
            /// thread delivers them.
            /// </summary>
            public readonly BlockingCollection<string> Calls = new BlockingCollection<string>();

            public event NotificationEvents NotificationEvents;

            public void Notify(NotificationPayload payload)
            {
                Calls.Add("Notify " + payload.Title);
                var response = new NotificationEventArgs { Payload = payload, ResponseType = NotificationResponseType.Activated };
                // The key is nameof(...Arguments), which is "Arguments", and the test reads it
                // back by that literal.
                response.Additionals.Add(nameof(NotificationEventArgs.NotificationEventArgsAdditional.Arguments), payload.DefaultActionArguments);
                // Raising the event is the only way this provider sends a response back to the
                // channel.
                NotificationEvents?.Invoke(response);
            }

            public void Dismiss(string tag) => Calls.Add("Dismiss " + tag);

            public void DismissAll() => Calls.Add("DismissAll");
        }

        [Fact]
        public void Publisher_ReachesTheProviderAndGetsItsResponseBack()
        {
            var appId = new SettingHub().Branding.appId;
            var provider = new RecordingProvider();
            var responses = new BlockingCollection<NotificationEventArgs>();
            using (var subscriber = new NotificationSubscriber(appId, provider))
            using (var publisher = new NotificationPublisher(appId))
            {
                // The handler is attached before anything is sent, so an early response is not
                // lost.
                publisher.NotificationEvents += responses.Add;

                publisher.Notify(new NotificationPayload { Title = "Incoming call", Tag = "t1", DefaultActionArguments = "answer" });
                publisher.Dismiss("t1");
                publisher.DismissAll();

                Assert.True(responses.TryTake(out var response, TimeSpan.FromSeconds(10)));
                Assert.Equal(NotificationResponseType.Activated, response.ResponseType);
                Assert.Equal("t1", response.Payload.Tag);
                Assert.Equal("answer", response.Additionals["Arguments"]);
                var calls = new List<string>();
                // Collection stops at three calls or after a 10-second wait finds nothing, so a
                // missing call fails the assertion below.
                while (calls.Count < 3 && provider.Calls.TryTake(out var call, TimeSpan.FromSeconds(10)))
                {
                    calls.Add(call);
                }

                // The calls are sorted before comparing, so the test checks that each call arrived
                // exactly once but not the order they arrived in.
                Assert.Equal(new[] { "Dismiss t1", "DismissAll", "Notify Incoming call" }, calls.OrderBy(x => x));
            }
        }
    }
}
