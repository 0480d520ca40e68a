namespace GalsaRio
{
    /// <summary>
    /// The designer parts of Globals and of the add-in's ribbon collection.
    /// </summary>
    internal sealed partial class Globals
    {
        private static ThisAddIn _ThisAddIn;
    }

    internal sealed partial class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory)
            : base(factory)
        {
        }
    }
}
