/*
 * Describes a meeting to edit in the Outlook calendar: subject, location, body, start and end, and
 * repeat and modal flags. Start and end are each given as date-time text plus a timezone.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using System;
    using GalsaRio.Infrastructure.Interactions;

    public class EditMeetingInOutlookCalendarRequestPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string Subject { get; set; }

        public string Location { get; set; }

        public string Body { get; set; }

        public MeetingDateTime Start { get; set; }

        public MeetingDateTime End { get; set; }

        public bool Repeat { get; set; }

        public bool ShowAsModal { get; set; }
    }

    public class MeetingDateTime
    {
        public string DateTime { get; set; }

        public string Timezone { get; set; }

        /// <summary>
        /// A blank or whitespace DateTime gives null. Other text is parsed with the current
        /// culture, and only its kind is set to Utc; the clock value is kept. Unparsable text
        /// throws FormatException.
        /// </summary>
        public DateTime? ToLocalTime()
        {
            if (!string.IsNullOrWhiteSpace(DateTime))
            {
                var time = System.DateTime.Parse(DateTime);
                return System.DateTime.SpecifyKind(time, DateTimeKind.Utc);
            }

            return null;
        }
    }
}
