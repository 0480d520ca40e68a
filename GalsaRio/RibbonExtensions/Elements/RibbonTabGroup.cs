/*
 * Describes one ribbon group: its label callback name, an optional Id and buttons, starting empty.
 */
using System.Collections.Generic;

namespace GalsaRio.RibbonExtensions.Elements
{
    public class RibbonTabGroup
    {
        public string GetLabelFunctionName { get; set; }
        public string Id { get; set; }
        public List<RibbonButton> Buttons { get; set; } = new List<RibbonButton>();
    }
}
