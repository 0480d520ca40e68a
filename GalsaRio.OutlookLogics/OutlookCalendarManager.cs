/*
 * Opens pre-filled Outlook appointment windows from OutlookMeeting data and watches each window
 * for edits. OpenCreateMeeting copies the meeting's fields into a new item and subscribes a
 * PropertyChange handler that captures both the meeting and the appointment, and only then
 * displays the window. When the Location property changes, the handler appends the original
 * meeting location if the user's new text no longer contains it. Any failure while creating,
 * filling or showing the item is logged and reported as false rather than thrown.
 */
using System;
using Microsoft.Office.Interop.Outlook;

using GalsaRio.Infrastructure;

using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.OutlookLogics.Models;

namespace GalsaRio.OutlookLogics
{
    public class OutlookCalendarManager
    {
        private readonly Microsoft.Office.Interop.Outlook.Application _outlookApp;


        public OutlookCalendarManager(Microsoft.Office.Interop.Outlook.Application outlookApp)
        {
            _outlookApp = outlookApp;
        }

        /// <summary>
        /// Opens a new appointment filled from the meeting, and keeps the meeting's location in it
        /// when the user changes the location. Says whether the window opened.
        /// </summary>
        public bool OpenCreateMeeting(OutlookMeeting meeting)
        {
            try
            {
                AppointmentItem appointment = _outlookApp.CreateItem(OlItemType.olAppointmentItem);
                appointment.Subject = meeting.Subject;
                appointment.Location = meeting.Location;
                appointment.Body = meeting.Body;
                // Start and End are set only when supplied, so missing values leave the times the
                // new item was created with.
                if (meeting.Start.HasValue)
                {
                    appointment.Start = meeting.Start.Value;
                }
                if (meeting.End.HasValue)
                {
                    appointment.End = meeting.End.Value;
                }
                // The returned recurrence pattern object is not used further here.
                if (meeting.Repeat)
                {
                    appointment.GetRecurrencePattern();
                }

                // The handler is attached before Display, so edits made in the open window reach
                // it. The lambda keeps the meeting's original location for every later change.
                appointment.PropertyChange += name => HandleMeetingPropertyChanged(meeting, name, appointment);
                appointment.Display(meeting.ShowAsModal);
                return true;
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(nameof(OpenCreateMeeting), ex);
                return false;
            }
        }

        private void HandleMeetingPropertyChanged(OutlookMeeting meeting, string propName, AppointmentItem appointment)
        {
            if (appointment == null)
            {
                return;
            }

            // Only Location changes are acted on; every other property name is ignored.
            if ( propName == "Location")
            {
                HandleLocationValueChanged(meeting, appointment);
            }
        }

        private void HandleLocationValueChanged(OutlookMeeting meeting, AppointmentItem appointment)
        {
            var location = appointment.Location;
            if (location == meeting.Location)
            {
                return;
            }

            // Example: for meeting location "Room A", typing "Online" yields "Online;Room A",
            // while "Room A, 2nd floor" already contains it and is left alone. The assignment
            // raises PropertyChange again, but the new value then contains the meeting location,
            // so nothing more is appended.
            if (location.IndexOf(meeting.Location) < 0)
            {
                appointment.Location = location + ";" + meeting.Location;
            }
        }
    }
}
