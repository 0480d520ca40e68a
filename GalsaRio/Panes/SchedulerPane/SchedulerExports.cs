/*
 * Extends the main pane's exports with two client-callable methods that write and read one
 * appointment through the Outlook appointment manager, keyed by the state id given at
 * construction. Each manager call runs on a thread-pool task that the method awaits. A null state
 * id throws in the constructor, so every instance has a key.
 */
using System;
using System.Threading.Tasks;

using GalsaRio.Infrastructure.Interactions;
using GalsaRio.Interactions;
using GalsaRio.Panes.Cross;
using GalsaRio.Panes.MainPane;
using GalsaRio.Panes.SchedulerPane.Models;

namespace GalsaRio.Panes.SchedulerPane
{
    public class SchedulerExports : MainExports
    {
        private readonly string _stateId;

        public SchedulerExports(ContextManager contextManager, ICTIProxy ctiProxy, string stateId) : base(contextManager, ctiProxy)
        {
            _stateId = stateId ?? throw new ArgumentNullException(nameof(stateId));
        }

        [ClientMethod]
        public async Task SetAppointment(AppointmentPayload payload)
        {
            await Task.Run(() =>
            {
                _contextManager.OutlookAppointmentManager.SetAppointment(_stateId, payload);
            });
        }

        [ClientMethod]
        public async Task<AppointmentPayload> GetAppointment()
        {
            return await Task.Run(() =>
            {
                return _contextManager.OutlookAppointmentManager.GetAppointment(_stateId);
            });
        }
    }
}
