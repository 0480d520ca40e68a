/*
 * Runs the host's SystemNotification provider inside the test process and wires it up as the host
 * does: the subscriber is on the brand's appId, and the provider marshals through a control owned
 * by the test thread. A publisher on the same appId queues every response. Notified publishes a
 * payload and pumps messages until a ToastWindow with that tag is open, and Response pumps
 * messages until a response has been queued. Dispose detaches the invoker and dismisses every
 * toast before it disposes the publisher and subscriber.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalsaRio.Notification.Host.Providers;
using GalsaRio.Notification.Interactions;
using GalsaRio.Notification.Models;
using GalsaRio.Settings;
using ToastNotifications.Win7;
using Xunit;

namespace GalsaRio.Tests.NotificationHost
{
    [Collection("notification channel")]
    public class SystemNotificationTests : IDisposable
    {
        private readonly string _appId = new SettingHub().Branding.appId;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own avatars folder
        /// under a new GUID.
        /// </summary>
        private readonly string _avatars = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "avatars");
        private readonly SystemNotification _provider;
        private readonly NotificationSubscriber _subscriber;
        private readonly NotificationPublisher _publisher;
        /// <summary>
        /// Responses may be raised away from the test thread while the test thread dequeues them,
        /// so a concurrent queue is used.
        /// </summary>
        private readonly ConcurrentQueue<NotificationEventArgs> _responses = new ConcurrentQueue<NotificationEventArgs>();

        /// <summary>
        /// Joined as the host's Program joins them: the subscriber on the brand's appId, and the
        /// provider invoking on the UI thread.
        /// </summary>
        public SystemNotificationTests()
        {
            var settings = new SettingHub();
            _provider = new SystemNotification(new SystemNotification.Options
            {
                BaseDirectory = settings.Paths.AppRootPath(),
                DefaultIconFilePath = settings.Paths.GetAppIconFilePath(),
                AvatarsCacheFolder = Directory.CreateDirectory(_avatars).FullName,
                BrandAppId = _appId,
                ProductName = settings.Branding.brandConfig.appName
            });
            _subscriber = new NotificationSubscriber(_appId, _provider);
            var uiHost = new UserControl();
            // CreateControl creates the control's handle on the test thread, which Invoke needs.
            uiHost.CreateControl();
            // Invoke runs the action on the test thread, so provider work only happens while
            // UiPump.WaitFor pumps that thread's messages.
            _provider.SetInvoker(action => uiHost.Invoke((Delegate)action));
            _publisher = new NotificationPublisher(_appId);
            _publisher.NotificationEvents += _responses.Enqueue;
        }

        public void Dispose()
        {
            _provider.SetInvoker(null);
            _provider.DismissAll();
            _publisher.Dispose();
            _subscriber.Dispose();
        }

        private ToastWindow Notified(string tag)
        {
            _publisher.Notify(new NotificationPayload { Title = "Call", Body = "Ann is calling", Tag = tag, DefaultActionArguments = "answer" });
            // WaitFor gives up after 15 seconds and returns false, which fails the test instead of
            // blocking it.
            Assert.True(UiPump.WaitFor(() => Application.OpenForms.OfType<ToastWindow>().Any(x => x.Info.Tag == tag)));
            // Single also checks that exactly one open toast has this tag.
            return Application.OpenForms.OfType<ToastWindow>().Single(x => x.Info.Tag == tag);
        }

        private NotificationEventArgs Response()
        {
            NotificationEventArgs response = null;
            // The lambda sets response through its out variable once a dequeue succeeds.
            Assert.True(UiPump.WaitFor(() => _responses.TryDequeue(out response)));
            return response;
        }

        [Fact]
        public void Notify_ShowsAWindowAndItsActivationComesBackActivated()
        {
            var window = Notified("call-1");

            Assert.Equal("Ann is calling", window.FirstLine.Text);
            Assert.True(window.Visible);
            // PerformClick stands for the user clicking the toast.
            window.PerformClick();

            var response = Response();
            Assert.Equal(NotificationResponseType.Activated, response.ResponseType);
            Assert.Equal("answer", response.Additionals["Arguments"]);
            Assert.Equal("call-1", response.Additionals["Tag"]);
            Assert.False(window.Visible);
        }

        [Fact]
        public void Dismiss_ClosesTheWindowAndReportsDismissed()
        {
            var window = Notified("call-2");

            _publisher.Dismiss("call-2");

            var response = Response();
            Assert.Equal(NotificationResponseType.Dismissed, response.ResponseType);
            Assert.Equal("ApplicationHidden", response.Additionals["DismissalReason"]);
            Assert.Equal("call-2", response.Payload.Tag);
            // After a dismiss, the window may be either disposed or just hidden; both are
            // accepted.
            Assert.True(window.IsDisposed || !window.Visible);
        }

        [Fact]
        public void DataUrlAvatar_IsCachedUnderTheContactButNotOutsideTheFolder()
        {
            // Here the provider is called directly rather than through the publisher, and the
            // files are checked as soon as Notify returns.
            _provider.SetInvoker(null);
            var png = Convert.ToBase64String(new byte[] { 1, 2, 3 });

            _provider.Notify(new NotificationPayload { Tag = "a", ContactId = "42", AvatarUrl = "data:image/png;base64," + png });
            // If this id were joined into the path unchanged, "../" would put the file in the
            // avatars folder's parent.
            _provider.Notify(new NotificationPayload { Tag = "b", ContactId = "../outside", AvatarUrl = "data:image/png;base64," + png });

            // The file name is the ContactId followed by "_avatar.png", and it holds the decoded
            // base64 bytes 1, 2, 3.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_avatars, "42_avatar.png")));
            Assert.False(File.Exists(Path.Combine(_avatars, "..", "outside_avatar.png")));
        }
    }
}
