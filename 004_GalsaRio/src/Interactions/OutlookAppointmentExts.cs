using Microsoft.Office.Interop.Outlook;
using System.Threading.Tasks;

namespace GalsaRio.Interactions
{
    public static class OutlookAppointmentExts
    {
        public static void SetLocation(this AppointmentItem appointment, string location)
        {
            // set a placeholder first, then the real location after a short delay
            appointment.Location = " ";
            Task.Delay(100).ContinueWith(t =>
            {
                appointment.Location = location;
            });
        }
    }
}
