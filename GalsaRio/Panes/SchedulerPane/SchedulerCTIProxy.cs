/*
 * Adds no requests of its own; it only passes the script runner to CTIProxyBase.
 */
using System;

using GalsaRio.Panes.Cross;

namespace GalsaRio.Panes.SchedulerPane
{
    public class SchedulerCTIProxy : CTIProxyBase
    {
        public SchedulerCTIProxy(Action<string> jsExecuter) : base(jsExecuter)
        {
        }
    }
}
