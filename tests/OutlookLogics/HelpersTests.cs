using System;
using System.Collections.Generic;
using System.Threading;
using GalsaRio.BrowserHost.i18n;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.OutlookLogics.Updater.i18n;
using Xunit;

namespace GalsaRio.Tests.OutlookLogics
{
    public class HelpersTests
    {
        [Fact]
        public void Localizations_FillTheClassFromTheTextsReceived()
        {
            var i18n = new I18nHelper();
            var updated = 0;
            i18n.OnLocalizationsUpdated += (s, e) => updated++;
            var accessor = i18n.GetAccessor<UpdaterFormLocalizations>();
            Assert.Equal("Download", accessor.Localizations.Download);

            i18n.UpdateLocalizations(new Dictionary<string, Dictionary<string, string>>
            {
                ["UpdaterFormLocalizations"] = new Dictionary<string, string> { ["download"] = "Herunterladen", ["releaseNoteBlockTitle"] = "Neu in {Version} ({Missing})" },
                ["BrowserUITextLocalizations"] = new Dictionary<string, string> { ["inspectFormTitle"] = "Untersuchen" },
                ["RibbonLocalizations"] = null
            });

            Assert.Equal(1, updated);
            Assert.Equal("Herunterladen", accessor.Localizations.Download);
            Assert.Equal("Cancel", accessor.Localizations.Cancel);
            Assert.Equal("Neu in 24.1 ({Missing})", accessor.Format(x => x.ReleaseNoteBlockTitle, new { Version = "24.1" }));
            var browser = i18n.GetAccessor<BrowserUITextLocalizations>();
            Assert.Equal("Untersuchen", browser.GetString("INSPECTFORMTITLE"));
            Assert.Equal("Reload", browser.GetString("reload"));
            Assert.Null(browser.GetString("unknown"));
        }

        [Fact]
        public void ActionHelper_RunsStepsInOrderOnTheCallersThreadAfterTheirDelays()
        {
            var thread = Thread.CurrentThread.ManagedThreadId;
            var ran = new List<string>();
            var started = DateTime.UtcNow;
            var actions = new ActionHelper();
            actions.Add("first", () => ran.Add("first"));
            actions.Add("failing", () => throw new InvalidOperationException("step failed"), TimeSpan.FromMilliseconds(200));
            actions.Add("last", () => ran.Add(Thread.CurrentThread.ManagedThreadId == thread ? "last" : "wrong thread"), TimeSpan.FromMilliseconds(200));

            actions.Run();

            Assert.Equal(new[] { "first" }, ran);
            Assert.True(actions.IsRunning);
            Assert.True(UiPump.WaitFor(() => actions.IsCompleted));
            Assert.Equal(new[] { "first", "last" }, ran);
            Assert.True(DateTime.UtcNow - started >= TimeSpan.FromMilliseconds(400));
            Assert.False(actions.IsRunning);
            Assert.IsType<InvalidOperationException>(ActionHelper.LogElapsed("failing", () => throw new InvalidOperationException()));
        }

        [Fact]
        public void ActionHelper_DisposeDropsWhatHasNotRun()
        {
            var ran = new List<string>();
            var actions = new ActionHelper();
            actions.Add("later", () => ran.Add("later"), TimeSpan.FromMilliseconds(100));

            actions.Run();
            actions.Dispose();

            Assert.False(UiPump.WaitFor(() => ran.Count > 0, 500));
            Assert.False(actions.IsCompleted);
            Assert.True(actions.IsDisposed);
        }
    }
}
