/*
 * Holds one built-in context menu ID and the buttons added to it; the list starts empty.
 */
using System.Collections.Generic;

namespace GalsaRio.RibbonExtensions.Elements
{
    public class RibbonContextMenu
    {
        public ContextMenuIdMso IdMso { get; set; }
        public List<RibbonButton> Buttons { get; set; } = new List<RibbonButton>();
    }
}
