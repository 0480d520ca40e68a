/*
 * Wraps the ribbon control a callback came from and rejects null. Handlers may set nullable
 * visible and enabled flags, where null means not set.
 */
namespace GalsaRio.RibbonExtensions
{
    using System;
    using Microsoft.Office.Core;

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(IRibbonControl control)
        {
            Control = control ?? throw new ArgumentNullException("control");
        }

        public IRibbonControl Control { get; private set; }

        public bool? IsVisible { get; set; }

        public bool? IsEnabled { get; set; }
    }
}
