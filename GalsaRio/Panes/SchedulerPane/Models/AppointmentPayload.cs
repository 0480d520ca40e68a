/*
 * Appointment fields passed between the scheduler page and the add-in; start and end are nullable,
 * so either may be absent.
 */
using System;

using GalsaRio.Infrastructure.Interactions;

namespace GalsaRio.Panes.SchedulerPane.Models
{
    public class AppointmentPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string Subject { get; set; }

        public string Location { get; set; }

        public string Body { get; set; }

        public DateTime? StartUTC { get; set; }

        public DateTime? EndUTC { get; set; }
    }
}
