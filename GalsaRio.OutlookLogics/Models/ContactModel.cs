using System;
using System.Collections.Generic;

namespace GalsaRio.OutlookLogics.Models
{
    /// <summary>
    /// A contact as the page receives it and as the contacts cache keeps it.
    /// </summary>
    public class ContactModel
    {
        public string Id { get; set; }
        public string Uri { get; set; }
        public string DisplayName { get; set; }
        public string Title { get; set; }
        public string EmailAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoDataUri { get; set; }
        public List<ContactPhone> PhoneNumbers { get; set; } = new List<ContactPhone>();
    }

    public class ContactPhone
    {
        public string PhoneNumber { get; set; }
        public string TypeName { get; set; }
    }

    public class ContactPresenceModel
    {
        public string Id { get; set; }
        public string Presence { get; set; }
    }

    /// <summary>
    /// A contact's free/busy status by hour of the day, as Outlook's free/busy digits.
    /// </summary>
    public class ContactFreeBusy
    {
        private readonly Dictionary<int, string> _hours = new Dictionary<int, string>();

        public void Add(int hour, string value)
        {
            _hours[hour] = value;
        }

        /// <summary>
        /// The status of the hour of now; null when that hour is not known.
        /// </summary>
        public string GetCurrent(DateTime now)
        {
            return _hours.TryGetValue(now.Hour, out var value) ? value : null;
        }
    }

    public class OutlookMeeting
    {
        public string Subject { get; set; }
        public string Location { get; set; }
        public string Body { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public bool Repeat { get; set; }
        public bool ShowAsModal { get; set; }
    }
}
