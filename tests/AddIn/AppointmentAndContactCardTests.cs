/*
 * Drives the whole add-in through its shared fixture: an Outlook appointment's ribbon buttons, the
 * requests the add-in posts to its page as scripts, and the page's answers emitted back. The
 * meeting test is a chain of round trips. Each step clicks a button, waits for the request script,
 * answers as the page would, and then checks the appointment and the button state. ScriptCount is
 * read before each action so that Received only looks at scripts posted after that point. The
 * contact card test publishes brand messages and checks whether a request reaches the page as an
 * imCommand or goes to a subscriber for another brand code.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;
using actions;
using GalsaRio.Forms;
using GalsaRio.IM.Interaction;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalsaRio.Tests.AddIn
{
    /// <summary>
    /// Tests in the same named xUnit collection do not run in parallel with each other, so only one
    /// test at a time works with the single add-in instance.
    /// </summary>
    [Collection("add-in")]
    public class AppointmentAndContactCardTests
    {
        private readonly AddInFixture _addIn;

        public AppointmentAndContactCardTests(AddInFixture addIn)
        {
            _addIn = addIn;
        }

        /// <summary>
        /// The page's answer, on the UI thread as the engine invokes the page's calls.
        /// </summary>
        private void PageAnswers(string method, object payload)
        {
            // JObject.FromObject lets callers pass anonymous objects, which become the JSON text
            // that Emit takes.
            _addIn.Ui(() => _addIn.Emit(method, JObject.FromObject(payload).ToString()));
        }

        [Fact]
        public void AppointmentRibbon_SchedulesWritesAndRemovesTheMeeting()
        {
            var appointment = (AppointmentItemClass)_addIn.Outlook.CreateItem(OlItemType.olAppointmentItem);
            appointment.Subject = "Sync";
            appointment.Location = "Room 1";
            appointment.Start = new DateTime(2026, 12, 15, 9, 0, 0);
            appointment.End = appointment.Start.AddHours(1);
            appointment.Display();
            var inspector = (InspectorClass)_addIn.Outlook.ActiveInspector();
            // Each control id is "MeetingButton_" plus the tag, and each control is tied to the
            // inspector showing this appointment.
            RibbonControlClass Button(string tag) => new RibbonControlClass("MeetingButton_" + tag, tag, inspector);
            // The state must carry both loggedIn and hasMeetingPermission before Schedule is
            // expected to be enabled; Remove stays hidden while the appointment holds no meeting.
            _addIn.Emit("NotifyCTIState", "{\"state\":{\"loggedIn\":true,\"hasMeetingPermission\":true}}");
            Assert.True(_addIn.Ribbon.MeetingButton_GetEnabled(Button("ScheduleMeeting")));
            Assert.False(_addIn.Ribbon.MeetingButton_GetVisible(Button("RemoveMeeting")));
            var scripts = _addIn.ScriptCount;

            // The click is started with UiBegin, and the test thread goes on to read the
            // detectMeeting request and answer it.
            _addIn.UiBegin(() => _addIn.Ribbon.MeetingButton_OnClick(Button("ScheduleMeeting")));
            var detect = JObject.Parse(_addIn.Received("detectMeeting", scripts));
            // The trigger from the request is sent back in every answer for this appointment; the
            // last step of the test relies on it too.
            var trigger = (string)detect["trigger"];
            Assert.Equal("Room 1", (string)detect["location"]);
            // An empty meetingId reports that no meeting exists yet, and the add-in is expected to
            // follow with a scheduleMeeting request.
            PageAnswers("ResponseDetectedMeeting", new { trigger, meetingId = "" });
            var schedule = JObject.Parse(_addIn.Received("scheduleMeeting", scripts));
            Assert.Equal("Sync", (string)schedule["subject"]);
            Assert.Equal(appointment.StartUTC, DateTime.SpecifyKind((DateTime)schedule["startUTC"], DateTimeKind.Utc));
            // The new subject, location and body in this answer are what the add-in is expected to
            // write into the appointment.
            PageAnswers("ResponseScheduledMeeting", new { trigger, meetingId = "9", subject = "Sync (video)", location = "https://video.example/9", body = "Join" });

            // The write happens later on the UI thread, so the test polls instead of checking at
            // once.
            Assert.True(UiPump.WaitFor(() => appointment.Location == "https://video.example/9"));
            Assert.Equal("Sync (video)", appointment.Subject);
            Assert.Equal("Join", appointment.Body);
            Assert.True(_addIn.Ribbon.MeetingButton_GetVisible(Button("RemoveMeeting")));

            scripts = _addIn.ScriptCount;
            _addIn.UiBegin(() => _addIn.Ribbon.MeetingButton_OnClick(Button("RemoveMeeting")));
            // Removal asks for confirmation in a message box, and only the Yes answer leads to
            // removeMeeting.
            _addIn.AnswerMessageBox(DialogResult.Yes);
            var remove = JObject.Parse(_addIn.Received("removeMeeting", scripts));
            Assert.Equal("9", (string)remove["meetingId"]);
            // The answer restores the original location, and the Remove button is then expected to
            // hide again.
            PageAnswers("ResponseRemovedMeeting", new { trigger, location = "Room 1", body = "" });

            Assert.True(UiPump.WaitFor(() => appointment.Location == "Room 1"));
            Assert.False(_addIn.Ribbon.MeetingButton_GetVisible(Button("RemoveMeeting")));
            Assert.True(UiPump.WaitFor(() => !System.Windows.Forms.Application.OpenForms.OfType<MessageForm>().Any()));

            // After the inspector closes, an answer carrying the old trigger must not start a new
            // schedule; Received is given 500 ms and is expected to return null.
            inspector.CloseWindow();
            scripts = _addIn.ScriptCount;
            PageAnswers("ResponseDetectedMeeting", new { trigger, meetingId = "" });
            Assert.Null(_addIn.Received("scheduleMeeting", scripts, 500));
        }

        /// <summary>
        /// Feature and mode are spliced into the JSON text as they are, so they must not contain
        /// quotes; the contacts list always holds the one tel entry.
        /// </summary>
        private static string Request(string feature, string mode) =>
            "{\"message\":{\"mode\":\"" + mode + "\",\"contactCardFeature\":\"" + feature + "\",\"contacts\":[\"tel:+15550100\"]}}";

        [Fact]
        public void ContactCardRequest_ReachesThePageOrTheBrandHoldingTheFeature()
        {
            // ClickToDial is held by brand "rc" and ClickToSMS by brand "other", which decides
            // where each request below ends up.
            var binder = new ContactCardBinder().SetRCIMAsDefaultIM()
                .ToggleContactCardFeature(ContactCardFeatureType.ClickToDial, ContactCardFeatureStatus.On, "rc")
                .ToggleContactCardFeature(ContactCardFeatureType.ClickToSMS, ContactCardFeatureStatus.On, "other");
            var scripts = _addIn.ScriptCount;
            var forwarded = new BlockingCollection<string>();
            // The subscriber for "other" collects forwarded messages, and the using block disposes
            // it before the binder is reset.
            using (var otherBrand = new BrandIMMessageSubscriber("other"))
            {
                otherBrand.Subscribe(forwarded.Add);

                // ClickToDial is held by "rc", so the request reaches the page as an imCommand
                // whose message is flagged requireForwarding and keeps the contact.
                new BrandIMMessagePublisher().PublishToBrand("rc", Request("ClickToDial", "Call")).Wait();
                var command = JObject.Parse(_addIn.Received("imCommand", scripts));
                Assert.True((bool)command["message"]["requireForwarding"]);
                Assert.Equal("tel:+15550100", (string)command["message"]["contacts"][0]);

                // ClickToSMS is held by "other", so the same text is expected to arrive unchanged
                // at that brand's subscriber within 10 s.
                new BrandIMMessagePublisher().PublishToBrand("rc", Request("ClickToSMS", "SMS")).Wait();
                Assert.True(forwarded.TryTake(out var message, 10000));
                Assert.Equal(Request("ClickToSMS", "SMS"), message);
            }

            // The binder's setting outlives the object, so ClickToSMS is switched back off to keep
            // it out of other tests.
            binder.ToggleContactCardFeature(ContactCardFeatureType.ClickToSMS, ContactCardFeatureStatus.Off, "other");
        }
    }
}
