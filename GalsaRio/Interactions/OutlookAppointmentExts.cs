using GalsaRio.Infrastructure;
using Microsoft.Office.Interop.Outlook;
using System.Threading;
using System.Threading.Tasks;

namespace GalsaRio.Interactions
{
    public static class OutlookAppointmentExts
    {
        public static void SetLocation(this AppointmentItem appointment, string location)
        {
            // set a placeholder first, then the real location after a short delay, back on the
            // calling thread (Outlook's UI thread) when it has a context; a failure is logged
            appointment.Location = " ";
            Task.Delay(100).ContinueWith(t =>
            {
                appointment.Location = location;
            }, SynchronizationContext.Current == null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext())
                .ContinueWith(t => Logger.Instance.Error(nameof(SetLocation), t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
