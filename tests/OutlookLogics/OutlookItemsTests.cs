/*
 * Drives the calendar, document and email managers against ApplicationClass, with Word
 * DocumentClass objects as mail editors. The meeting test checks that fields are copied to the
 * opened appointment and how its Location keeps the meeting link. The selection test checks which
 * source wins: nothing open, then an inspector's editor, then a selected item's editor, where the
 * active hyperlink beats the whole text. The email test checks that the newest ten subjects from
 * one sender come back.
 */
using System;
using System.Linq;
using GalsaRio.OutlookLogics;
using GalsaRio.OutlookLogics.Models;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Xunit;

namespace GalsaRio.Tests.OutlookLogics
{
    public class OutlookItemsTests
    {
        private readonly ApplicationClass _outlook = new ApplicationClass();

        [Fact]
        public void OpenCreateMeeting_OpensTheAppointmentAndKeepsTheMeetingLocation()
        {
            var start = new DateTime(2026, 12, 15, 9, 0, 0);
            var meeting = new OutlookMeeting { Subject = "Sync", Location = "https://meet.example/1", Body = "Agenda", Start = start, End = start.AddHours(1), Repeat = true, ShowAsModal = true };

            Assert.True(new OutlookCalendarManager(_outlook).OpenCreateMeeting(meeting));

            var appointment = (AppointmentItemClass)_outlook.ActiveInspector().CurrentItem;
            // All seven fields are compared at once as object arrays, in the same order.
            Assert.Equal(new object[] { "Sync", "https://meet.example/1", "Agenda", start, start.AddHours(1), true, true },
                new object[] { appointment.Subject, appointment.Location, appointment.Body, appointment.Start, appointment.End, appointment.IsRecurring, appointment.DisplayedModal });
            appointment.Location = "Room 1";
            // A new location is joined with the meeting link, separated by ';', so the link is
            // kept.
            Assert.Equal("Room 1;https://meet.example/1", appointment.Location);
            appointment.Location = "https://meet.example/1";
            Assert.Equal("https://meet.example/1", appointment.Location);
            appointment.Subject = "Renamed";
            // Changing another field leaves the location as it is.
            Assert.Equal("https://meet.example/1", appointment.Location);
        }

        [Fact]
        public void GetSelectionText_ReadsTheSelectedItemsEditorThenTheInspectors()
        {
            // With no inspector and no selection, the result is null.
            Assert.Null(OutlookDocument.GetSelectionText(_outlook));

            var inspected = new DocumentClass { Text = "@@Ann Lee\r\a" };
            new MailItemClass(_outlook) { WordEditor = inspected }.Display();
            // The result drops the leading "@@" and the trailing "\r\a" of the editor text.
            Assert.Equal("Ann Lee", OutlookDocument.GetSelectionText(_outlook));

            var selected = new DocumentClass { Text = "call 555 0100 now", StartIsActive = true };
            selected.HyperlinkList.Add(new HyperlinkClass { TextToDisplay = " 555 0100 " });
            _outlook.Explorer.SelectedItems.Add(new MailItemClass(_outlook) { WordEditor = selected });
            // The selected item is used even though an inspector is still open, and the
            // hyperlink's display text is returned trimmed.
            Assert.Equal("555 0100", OutlookDocument.GetSelectionText(_outlook));

            selected.StartIsActive = false;
            // When StartIsActive is false, the editor's whole text is returned instead of the
            // hyperlink.
            Assert.Equal("call 555 0100 now", OutlookDocument.GetSelectionText(_outlook));
        }

        [Fact]
        public void GetEmailsRelatedWithContact_GivesTheNewestTenSubjectsFromTheSender()
        {
            var inbox = _outlook.Namespace.Inbox.ItemList;
            var received = new DateTime(2026, 1, 1);
            for (var i = 0; i < 12; i++)
            {
                // Mails s0 to s11 are received on consecutive days, so s11 is the newest.
                inbox.Add(new MailItemClass(_outlook) { Subject = "s" + i, SenderEmailAddress = "o'neil@example.com", ReceivedTime = received.AddDays(i) });
            }
            // This mail is newer than all the others but comes from another sender, so it must be
            // left out.
            inbox.Add(new MailItemClass(_outlook) { Subject = "other", SenderEmailAddress = "bob@example.com", ReceivedTime = received.AddDays(30) });
            var emails = new OutlookEmailManager(_outlook);

            // Range(2, 10) reversed gives s11 down to s2: the newest ten, newest first. The query
            // differs in case and contains an apostrophe.
            Assert.Equal(Enumerable.Range(2, 10).Reverse().Select(i => "s" + i), emails.GetEmailsRelatedWithContact("O'Neil@example.com"));
            // An unknown sender gives an empty result, not null.
            Assert.Empty(emails.GetEmailsRelatedWithContact("nobody@example.com"));
        }
    }
}
