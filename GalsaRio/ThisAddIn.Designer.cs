namespace GalsaRio
{
    using System.Diagnostics;
    using System.Threading;
    using GalsaRio.Interactions;
    using GalsaRio.OutlookLogics.Helpers;
    using GalsaRio.RibbonExtensions;

    /// <summary>
    /// The add-in's designer part: the host's objects and the add-in's own state.
    /// </summary>
    public sealed partial class ThisAddIn
    {
        internal Microsoft.Office.Interop.Outlook.Application Application;
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
        private object missing;

        private readonly ContextManager _contextManager;
        private Process _outlookProcess;
        private Microsoft.Office.Interop.Outlook.Explorer _mainOutlookExplorer;
        private ActionHelper _initActions;
        private Mutex _monitorMutex;
        private System.Timers.Timer _refreshingTimer;
        private OutlookRibbonExtensibilityObject _ribbonExtension;
    }
}
