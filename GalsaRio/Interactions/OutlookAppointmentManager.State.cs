using Microsoft.Office.Interop.Outlook;

namespace GalsaRio.Interactions
{
    public partial class OutlookAppointmentManager
    {
        /// <summary>
        /// Gets the state of the inspector's window, creating it the first time; the window's
        /// closing removes it.
        /// </summary>
        private AppointmentState InitializeAppointmentState(Inspector inspector)
        {
            if (!_appointmentStates.TryGetValue(inspector, out var state))
            {
                state = new AppointmentState(_contextManager, inspector);
                _appointmentStates[inspector] = state;
                ((InspectorEvents_10_Event)inspector).Close += () => Inspector_Close(inspector);
            }

            return state;
        }
    }
}
