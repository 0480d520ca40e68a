// Stand-in for Office's shared ribbon and task pane types (Microsoft.Office.Core): only what the
// add-in calls. The host example plays Office: it asks the ribbon object for its XML, hands it a
// ribbon and raises the ribbon's callbacks with a control.
namespace Microsoft.Office.Core
{
    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNone = 0,
        msoCTPDockPositionRestrictNoChange = 1,
        msoCTPDockPositionRestrictNoHorizontal = 2,
        msoCTPDockPositionRestrictNoVertical = 3
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }

    /// <summary>
    /// A loaded ribbon; it counts the invalidations that would make Office call back for its state.
    /// </summary>
    public class RibbonUIClass : IRibbonUI
    {
        public int Invalidations { get; private set; }

        public void Invalidate() => Invalidations++;

        public void InvalidateControl(string ControlID) => Invalidations++;
    }

    public class RibbonControlClass : IRibbonControl
    {
        public RibbonControlClass(string id, string tag, object context = null)
        {
            Id = id;
            Tag = tag;
            Context = context;
        }

        public string Id { get; }
        public object Context { get; }
        public string Tag { get; }
    }
}
