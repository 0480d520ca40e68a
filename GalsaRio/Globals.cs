namespace GalsaRio
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Office = Microsoft.Office.Core;

    [DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
    internal sealed partial class Globals
    {
        #region Private static fields

        private static Microsoft.Office.Tools.Outlook.Factory _factory;
        private static ThisRibbonCollection _ThisRibbonCollection;
        private static ThisFormRegionCollection _ThisFormRegionCollection;

        #endregion

        private Globals()
        {
        }

        #region Internal properties

        internal static ThisAddIn ThisAddIn
        {
            get
            {
                return _ThisAddIn;
            }
            set
            {
                if (_ThisAddIn == null)
                {
                    _ThisAddIn = value;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory
        {
            get
            {
                return _factory;
            }
            set
            {
                if (_factory == null)
                {
                    _factory = value;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if (_ThisRibbonCollection == null)
                {
                    _ThisRibbonCollection = new ThisRibbonCollection(_factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }

        internal static ThisFormRegionCollection FormRegions
        {
            get
            {
                if (_ThisFormRegionCollection == null)
                {
                    _ThisFormRegionCollection = new ThisFormRegionCollection(ThisAddIn.GetFormRegions());
                }
                return _ThisFormRegionCollection;
            }
        }

        #endregion
    }

    [DebuggerNonUserCode]
    internal sealed class ThisFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase
    {
        public ThisFormRegionCollection(IList<Microsoft.Office.Tools.Outlook.IFormRegion> list)
            : base(list)
        {
        }
        internal WindowFormRegionCollection this[Outlook.Explorer explorer]
        {
            get
            {
                return (global::GalsaRio.WindowFormRegionCollection)Globals.ThisAddIn.GetFormRegions(explorer, typeof(global::GalsaRio.WindowFormRegionCollection));
            }
        }
        internal WindowFormRegionCollection this[Outlook.Inspector inspector]
        {
            get
            {
                return (global::GalsaRio.WindowFormRegionCollection)Globals.ThisAddIn.GetFormRegions(inspector, typeof(global::GalsaRio.WindowFormRegionCollection));
            }
        }
    }

    [DebuggerNonUserCode]
    internal sealed class WindowFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase
    {
        public WindowFormRegionCollection(IList<Microsoft.Office.Tools.Outlook.IFormRegion> list)
            : base(list)
        {
        }
    }
}
