/*
 * Looks up today's free/busy data for each given email address through the Outlook session and
 * turns it into one presence entry per address. GetPresences resolves each address to a recipient,
 * asks its address entry for hourly status characters, passes them to ParseFreeBusy and asks the
 * parsed result for the value at the current time. Addresses whose recipient is null or whose
 * lookup throws are left out, so the list can be shorter than the input but keeps its order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using GalsaRio.OutlookLogics.Models;

namespace GalsaRio.OutlookLogics
{
    public class OutlookPresenceManager
    {
        private readonly Application _outlookApp;
        private readonly OutlookContactManager _contactManager;

        public OutlookPresenceManager(Application outlookApp, OutlookContactManager contactManager)
        {
            _outlookApp = outlookApp;
            _contactManager = contactManager;
        }

        public List<ContactPresenceModel> GetPresences(string[] emails)
        {
            var session = _outlookApp.Application.Session;
            var presences = new List<ContactPresenceModel>();

            // Each address serves as both id and email, so the Id of each returned model is the
            // requested address itself.
            var contacts = emails.Select(email => new Contact { id = email, email = email }).ToList();

            foreach (var contact in contacts)
            {
                try
                {
                    var recipient = session.CreateRecipient(contact.email);
                    if (recipient == null)
                    {
                        continue;
                    }

                    var startDate = DateTime.Today;

                    // Each character covers an hour starting at startDate. Passing true returns
                    // status digits instead of only free/busy flags.
                    var outlookFreeBusy = recipient.AddressEntry.GetFreeBusy(startDate, 60, true);
                    // Because startDate is midnight, the parsed entries cover the hours 8 through
                    // 18 when the string is long enough.
                    ContactFreeBusy freebusy = ParseFreeBusy(outlookFreeBusy, startDate);
                    presences.Add(new ContactPresenceModel
                    {
                        Id = contact.id,
                        Presence = freebusy.GetCurrent(DateTime.Now)
                    });

                    Marshal.ReleaseComObject(recipient);
                }
                catch
                {
                }
            }

            return presences;
        }

        /// <summary>
        /// Builds up to 11 hourly entries from the characters after the first 8, which are the 8
        /// hours from startDate. A string shorter than 9 characters yields an empty result.
        /// </summary>
        public static ContactFreeBusy ParseFreeBusy(string freeBusyString, DateTime startDate)
        {
            ContactFreeBusy freebusy = new ContactFreeBusy();
            // With a midnight start, skipping 8 characters and adding 8 hours keep index and hour
            // aligned: character 8 becomes hour 8, character 18 becomes hour 18.
            startDate = startDate.AddHours(8);
            foreach (var value in freeBusyString.Skip(8).Take(11))
            {
                // Each entry pairs the hour of day with a single status character.
                freebusy.Add(startDate.Hour, value.ToString());
                startDate = startDate.AddHours(1);
            }

            return freebusy;
        }
    }
}
