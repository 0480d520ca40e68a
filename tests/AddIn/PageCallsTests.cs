/*
 * Checks the methods the page can call on the add-in. Each test emits a method name with a JSON
 * payload through the fixture and then inspects the effect on the task pane, forms, Outlook items,
 * files, registry-launched commands or the ribbon. Sync methods give their result as Emit's return
 * value. Async methods get a fresh callbackId from CallAsync and answer with a script posted under
 * that id, which Received finds after the ScriptCount snapshot. Some tests first write inputs into
 * temporary files, the registry or the contact cache.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using actions;
using Chromium.Event;
using Chromium.Remote;
using Chromium.WebBrowser;
using GalsaRio.Forms;
using GalsaRio.OutlookLogics.Caching;
using GalsaRio.OutlookLogics.Models;
using GalsaRio.OutlookLogics.Updater;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalsaRio.Tests.AddIn
{
    /// <summary>
    /// The page's calls through _pluginInteractor.emitAction reach MainExports.
    /// </summary>
    [Collection("add-in")]
    public class PageCallsTests
    {
        private readonly AddInFixture _addIn;

        public PageCallsTests(AddInFixture addIn)
        {
            _addIn = addIn;
        }

        /// <summary>
        /// Calls an async client method and gives the result it posts back under its callback id.
        /// </summary>
        private JObject CallAsync(string method, object payload)
        {
            // A new id for each call keeps Received from matching a result posted for an earlier
            // call.
            var callbackId = "cb" + Guid.NewGuid().ToString("N");
            var json = JObject.FromObject(payload);
            json["callbackId"] = callbackId;
            var scripts = _addIn.ScriptCount;
            _addIn.Emit(method, json.ToString());
            // Received gives null when nothing arrives in time, so a missing answer fails here and
            // not at the parse.
            var posted = _addIn.Received(callbackId, scripts);
            Assert.NotNull(posted);
            return JObject.Parse(posted);
        }

        [Fact]
        public void Panel_CollapsesExpandsAndTakesResizeRequests()
        {
            var expanded = _addIn.Pane.TaskPane.Width;

            // The method name is spelled exactly as the add-in registers it; collapsing sets the
            // pane to 70 wide, and expanding restores the width recorded above.
            _addIn.Emit("CollapseOrExpendPane", "{\"collapsed\":true}");
            Assert.Equal(70, _addIn.Pane.TaskPane.Width);
            _addIn.Emit("CollapseOrExpendPane", "{\"collapsed\":false}");
            Assert.Equal(expanded, _addIn.Pane.TaskPane.Width);

            // NotifyPanelResized is the async form, taking the nextState strings "Collapsed" and
            // "Expanded" and giving the same two widths.
            Assert.True((bool)CallAsync("NotifyPanelResized", new { nextState = "Collapsed" })["isQueryCompleted"]);
            Assert.Equal(70, _addIn.Pane.TaskPane.Width);
            CallAsync("NotifyPanelResized", new { nextState = "Expanded" });
            Assert.Equal(expanded, _addIn.Pane.TaskPane.Width);
        }

        [Fact]
        public void Popup_LoadsNoOutsidePageIntoThePanel()
        {
            var page = _addIn.Browser.Browser.MainFrame.Url;
            // The popup target is a real local file outside the add-in's page. The popup is
            // expected to be cancelled (ReturnValue true) with the panel's URL unchanged.
            var outside = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");
            File.WriteAllText(outside, "<html></html>");
            var popup = new CfxOnBeforePopupEventArgs { TargetUrl = new Uri(outside).AbsoluteUri };

            _addIn.Ui(() => _addIn.Browser.LifeSpanHandler.RaiseBeforePopup(_addIn.Browser, popup));

            Assert.True(popup.ReturnValue);
            Assert.Equal(page, _addIn.Browser.Browser.MainFrame.Url);
        }

        [Fact]
        public void OAuthLogin_OpensTheWindowAndSendsTheRedirectBackToThePage()
        {
            var scripts = _addIn.ScriptCount;
            // The call is expected to open a LogInForm whose embedded browser loads the given URI.
            _addIn.Emit("OpenOAuthPage", "{\"oAuthUri\":\"https://login.example/authorize\"}");

            var login = _addIn.OpenForm<LogInForm>();
            var browser = login.Controls.OfType<ChromiumWebBrowser>().Single();
            Assert.True(UiPump.WaitFor(() => browser.Browser.MainFrame.Url == "https://login.example/authorize"));
            // The browser belongs to the form's thread, so the redirect URL is loaded through
            // Invoke. The add-in is expected to pass it to the page as callbackUri and then close
            // the form.
            login.Invoke((Action)(() => browser.LoadUrl("rcoutlookcti://redirect?code=abc")));

            Assert.Equal("{\"callbackUri\":\"rcoutlookcti://redirect?code=abc\"}", _addIn.Received("oauthRedirect", scripts));
            Assert.True(UiPump.WaitFor(() => !System.Windows.Forms.Application.OpenForms.OfType<LogInForm>().Any()));
        }

        [Fact]
        public void ShowMessage_AlertsTheUser()
        {
            _addIn.Emit("ShowMessage", "{\"body\":\"Call ended\",\"title\":\"Phone\"}");

            // AnswerMessageBox clicks OK and gives back the box's title, which must be the title
            // from the payload.
            Assert.Equal("Phone", _addIn.AnswerMessageBox(DialogResult.OK));
        }

        [Fact]
        public void IncomingCallNotification_IsShownByTheHostAndClosed()
        {
            // A random tag keeps the notification response script apart from any other
            // notification.
            var tag = "call-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var scripts = _addIn.ScriptCount;
            string response = null;

            Assert.Equal(tag, (string)CallAsync("ShowIncomingCallNotification", new { title = "Incoming call", body = "Ann Lee", tag })["retVal"]["id"]);
            // CloseNotification is sent again every second, at most 20 times, until the response
            // script for the tag is posted.
            for (var i = 0; i < 20 && response == null; i++)
            {
                _addIn.Emit("CloseNotification", "{\"id\":\"" + tag + "\"}");
                response = _addIn.Received("handle_notification_response_" + tag, scripts, 1000);
            }

            // The close is expected to be reported as dismissed, with the reason
            // ApplicationHidden.
            Assert.Equal("dismissed", (string)JObject.Parse(response)["arguments"]);
            Assert.Equal("ApplicationHidden", (string)JObject.Parse(response)["args"]["reason"]);
        }

        [Fact]
        public void FetchAllContacts_PostsTheCachedPagesThenFinished()
        {
            var account = (AccountClass)_addIn.Outlook.Namespace.AccountList[0];
            // The cache is keyed by the first account's section uid, read as a string from the
            // current user's property.
            var uid = account.CurrentUser.PropertyAccessor.BinaryToString(account.CurrentUser.PropertyAccessor.GetProperty(AccountClass.SectionUidProperty));
            var cacheFolder = _addIn.Settings.Paths.GetContactCacheFolder();
            var cache = new JsonFileContactsCacheProvider(cacheFolder, uid);
            // One contact is queued as page 0, and Flush writes it into the cache folder the
            // add-in reads.
            cache.Enqueue(new[] { new ContactModel { Id = "c1", DisplayName = "Bob Stone" } }, 0);
            cache.Flush();
            // latestsync.txt holds the current UTC time in the sortable "s" format.
            File.WriteAllText(Path.Combine(cacheFolder, "latestsync.txt"), DateTime.UtcNow.ToString("s"));
            var received = new System.Collections.Concurrent.BlockingCollection<string>();
            // This page function is passed as the third argument; the add-in calls it with each
            // JSON message, and the handler collects them.
            var page = CfrV8Value.CreateFunction(args =>
            {
                received.Add(args[0].StringValue);
                return null;
            });

            // With pageSize 50 and one cached contact, the expected messages are one "paging"
            // message and then "finished".
            _addIn.Emit("FetchAllContacts", "{\"pageSize\":50}", page);

            Assert.True(received.TryTake(out var paging, 10000));
            Assert.Equal("paging", (string)JObject.Parse(paging)["type"]);
            Assert.Equal("Bob Stone", (string)JObject.Parse(paging)["data"][0]["displayName"]);
            Assert.True(received.TryTake(out var finished, 10000));
            Assert.Equal("finished", (string)JObject.Parse(finished)["type"]);
            // The cache is cleared so that later tests start without the cached contact.
            cache.Clear();
        }

        [Fact]
        public void GetPresences_GivesEachEmailsPresence()
        {
            // Each requested email comes back as an entry whose id is that email.
            var result = CallAsync("GetPresences", new { emails = new[] { "bob.stone@example.com" } });

            Assert.True((bool)result["isQueryCompleted"]);
            Assert.Equal("bob.stone@example.com", (string)result["retVal"][0]["id"]);
        }

        [Fact]
        public void OpenComposeEmailWindow_OpensAMailToTheContact()
        {
            _addIn.Emit("OpenComposeEmailWindow", "{\"email\":\"bob.stone@example.com\"}");

            Assert.True(UiPump.WaitFor(() => (_addIn.Outlook.ActiveInspector()?.CurrentItem as MailItemClass)?.To == "bob.stone@example.com"));
        }

        [Fact]
        public void BackendSettings_AndTheContactCardToggle()
        {
            // ClickToDial is switched off first, which the settings report as "Disabled", while an
            // enabled feature shows as "On".
            new ContactCardBinder().SetRCIMAsDefaultIM().ToggleContactCardFeature(ContactCardFeatureType.ClickToDial, ContactCardFeatureStatus.Off, "rc");

            var settings = CallAsync("GetBackendSettings", new { })["retVal"];
            Assert.Equal("Ann Lee", (string)settings["currentUserName"]);
            Assert.Equal("Disabled", (string)settings["contactCardFeatures"]["clickToDial"]);
            Assert.Equal(16, (int)settings["outlookVersion"]);

            // Toggling from the page gives the feature to brand "rc", as the binder read after it
            // shows.
            var toggled = CallAsync("ToggleContactCardFeature", new { feature = "ClickToDial", isOn = true })["retVal"];
            Assert.Equal("On", (string)toggled["contactCardFeatures"]["clickToDial"]);
            Assert.Equal("rc", new ContactCardBinder().GetContactCardFeatureBrandCode(ContactCardFeatureType.ClickToDial));

            // Before the IPC step has made the messenger, the toggle still gives the settings.
            var messenger = _addIn.Context.PluginCommunicationMessenger;
            // A null messenger stands for the state before the IPC step; the saved messenger is
            // put back right after the call.
            _addIn.Context.PluginCommunicationMessenger = null;
            var beforeIpc = CallAsync("ToggleContactCardFeature", new { feature = "ClickToDial", isOn = false });
            _addIn.Context.PluginCommunicationMessenger = messenger;
            Assert.True((bool)beforeIpc["isQueryCompleted"]);
            Assert.Equal("Disabled", (string)beforeIpc["retVal"]["contactCardFeatures"]["clickToDial"]);
        }

        [Fact]
        public void MeetingClientAndSoftphone_RunTheRegisteredCommands()
        {
            // The script writes its first argument to called.txt beside itself, and chmod makes it
            // runnable.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var softphone = Path.Combine(folder, "softphone.sh");
            File.WriteAllText(softphone, "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/called.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + softphone).WaitForExit();
            // Each shell\open\command value is the protocol's launch line, with %1 replaced by the
            // argument; the zoomrc entry runs /bin/true, so the launch succeeds and does nothing.
            Registry.SetValue(@"HKEY_CLASSES_ROOT\zoomrc\shell\open\command", string.Empty, "/bin/true \"--url=%1\"");
            Registry.SetValue(@"HKEY_CLASSES_ROOT\testphone\shell\open\command", string.Empty, softphone + " %1");

            Assert.True((bool)_addIn.Emit("IsMeetingClientInstalled").Value);
            Assert.True((bool)CallAsync("LaunchWinMeetingClient", new { url = "https://meet.example/1" })["retVal"]);
            Assert.True((bool)_addIn.Emit("IsSoftPhoneInstalled", "{\"protocol\":\"testphone://\"}").Value);
            // The command is expected to reach the script as %1; the file is read with Trim
            // because echo ends the line with a newline.
            Assert.True((bool)CallAsync("HandleWinSoftPhoneCommand", new { protocol = "testphone://", command = "call/15550100" })["retVal"]);
            Assert.True(UiPump.WaitFor(() => File.Exists(Path.Combine(folder, "called.txt"))));
            Assert.Equal("call/15550100", File.ReadAllText(Path.Combine(folder, "called.txt")).Trim());
        }

        [Fact]
        public void OpenMeetingCreatingWindow_OpensTheNewMeeting()
        {
            // The dateTime values carry no offset, and the Start check below expects 09:00 to be
            // taken as UTC.
            var result = CallAsync("OpenMeetingCreatingWindow", new { subject = "Sync", location = "https://meet.example/2", start = new { dateTime = "2026-12-15T09:00:00" }, end = new { dateTime = "2026-12-15T10:00:00" } });

            Assert.True((bool)result["retVal"]);
            var appointment = (AppointmentItemClass)_addIn.Outlook.ActiveInspector().CurrentItem;
            Assert.Equal("Sync", appointment.Subject);
            Assert.Equal(new DateTime(2026, 12, 15, 9, 0, 0, DateTimeKind.Utc), appointment.Start.ToUniversalTime());
        }

        [Fact]
        public void Localizations_AndCTIState_ReachTheRibbon()
        {
            // The invalidation count is taken now so the last assert can show that the ribbon was
            // refreshed.
            var invalidations = _addIn.RibbonUI.Invalidations;

            // The callMenu text becomes the ClickToDial context menu's label.
            _addIn.Emit("UpdateI18nLocalizations", "{\"ribbonLocalizations\":{\"callMenu\":\"Anrufen\"},\"isCTIReadyNotify\":false}");
            // selectToDialEnabled enables the ClickToDial menu; the state has no flag for
            // ClickToSMS, and that menu is expected to stay disabled.
            _addIn.Emit("NotifyCTIState", "{\"state\":{\"loggedIn\":true,\"selectToDialEnabled\":true}}");

            var callMenu = new RibbonControlClass("ctxMenuButton_ClickToDial", "ClickToDial");
            Assert.Equal("Anrufen", _addIn.Ribbon.C2DMenu_GetLabel(callMenu));
            Assert.True(_addIn.Ribbon.C2DMenu_GetEnabled(callMenu));
            Assert.False(_addIn.Ribbon.C2DMenu_GetEnabled(new RibbonControlClass("ctxMenuButton_ClickToSMS", "ClickToSMS")));
            Assert.True(_addIn.RibbonUI.Invalidations > invalidations);
        }

        [Fact]
        public void ShowUpdateWindow_ShowsTheNewRelease()
        {
            // The update controller must first find a release, and Result blocks until the check
            // finishes.
            Assert.True(_addIn.Pane.UpdateController.CheckUpdates().Result);

            _addIn.Emit("ShowUpdateWindow");

            var window = _addIn.OpenForm<UpdatingForm>();
            Assert.Equal("* new", window.ReleaseNotesMarkdown);
            // The form is closed on its own thread through Invoke.
            window.Invoke((Action)window.Close);
        }
    }
}
