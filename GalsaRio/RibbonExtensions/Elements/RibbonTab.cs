/*
 * Pairs a built-in ribbon tab ID with the groups added to that tab.
 */
using System.Collections.Generic;

namespace GalsaRio.RibbonExtensions.Elements
{
    public class RibbonTab
    {
        public TabIdMso IdMso { get; set; }
        public List<RibbonTabGroup> Groups { get; set; }
    }
}
