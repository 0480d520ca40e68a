/*
 * Starts the notification host program through NotificationProcessor and checks that it answers a
 * notify and a dismiss sent over IPC. The host may not be listening yet when the first message
 * goes out. The test therefore repeats notify/dismiss pairs with fresh tags, up to 30 rounds with
 * a one-second wait each, until a response comes back. The host is shut down in a finally block,
 * so the process also ends when an assertion fails.
 */
using System;
using System.Collections.Concurrent;
using GalsaRio.Infrastructure.Processors;
using GalsaRio.Notification;
using GalsaRio.Notification.Interactions;
using GalsaRio.Notification.Models;
using GalsaRio.Settings;
using Xunit;

namespace GalsaRio.Tests.NotificationHost
{
    [Collection("notification channel")]
    public class NotificationHostProgramTests
    {
        [Fact]
        public void HostStartedByTheProcessor_AnswersANotifyAndDismissOverIpc()
        {
            var settings = new SettingHub();
            var processor = NotificationProcessor.Create(settings.Paths.AppRootPath(), settings.BuildParameters.PriorAssemblyName);
            var responses = new BlockingCollection<NotificationEventArgs>();
            using (var publisher = new NotificationPublisher(settings.Branding.appId))
            {
                // The handler is attached before the host starts, so even a response to the very
                // first round is captured.
                publisher.NotificationEvents += responses.Add;
                // The test requires a freshly started host process, not any other start status.
                Assert.Equal(StartStatus.NewProcessStarted, processor.Start());
                try
                {
                    NotificationEventArgs response = null;
                    // The loop ends early once a response arrives; otherwise it tries for about 30
                    // seconds in total.
                    for (var i = 0; i < 30 && response == null; i++)
                    {
                        publisher.Notify(new NotificationPayload { Body = "Ann is calling", Tag = "host-" + i });
                        publisher.Dismiss("host-" + i);
                        responses.TryTake(out response, TimeSpan.FromSeconds(1));
                    }

                    Assert.NotNull(response);
                    Assert.Equal(NotificationResponseType.Dismissed, response.ResponseType);
                    // Only the prefix is checked, because any of the rounds may be the one the
                    // host answered.
                    Assert.StartsWith("host-", response.Payload.Tag);
                }
                finally
                {
                    // Shutdown must succeed even if the assertions above failed.
                    Assert.True(processor.Shutdown());
                }
            }
        }
    }
}
