using Microsoft.Office.Tools;

namespace GalsaRio.Panes
{
    public partial class BrowserPaneControl
    {
        /// <summary>
        /// The task pane showing this control; null until InitializeTaskPane.
        /// </summary>
        public CustomTaskPane TaskPane { get; private set; }
    }
}
