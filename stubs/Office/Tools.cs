// Stand-in for Office's add-in runtime (Microsoft.Office.Tools, .Outlook, .Ribbon and the
// VisualStudio runtime attribute): only what the add-in calls. OutlookAddInBase runs an add-in's
// steps in the runtime's order; a CustomTaskPane shows its control in a plain window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane : IDisposable
    {
        private readonly Form _window;
        private int _width = 300;

        public CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
            // Office docks a task pane inside the Outlook window it belongs to. This stub ignores
            // that window and shows the control in a separate top-level tool window instead.
            _window = new Form { Text = title, ShowInTaskbar = false, FormBorderStyle = FormBorderStyle.SizableToolWindow, StartPosition = FormStartPosition.Manual };
            control.Dock = DockStyle.Fill;
            _window.Controls.Add(control);
            _window.FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Visible = false;
                }
            };
            Place();
        }

        public event EventHandler VisibleChanged;

        public UserControl Control { get; }

        public string Title { get; }

        public object Window { get; }

        /// <summary>
        /// Setting the dock position here does not move the window until Width or Visible is next
        /// set, whereas Office re-docks the pane at once.
        /// </summary>
        public MsoCTPDockPosition DockPosition { get; set; } = MsoCTPDockPosition.msoCTPDockPositionRight;

        /// <summary>
        /// This value is stored but never applied. Office uses it to keep the user from dragging
        /// the pane to a restricted position.
        /// </summary>
        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }

        public int Width
        {
            get => _width;
            set
            {
                _width = value;
                Place();
            }
        }

        public bool Visible
        {
            get => _window.Visible;
            set
            {
                if (value == _window.Visible)
                {
                    return;
                }

                Place();
                _window.Visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Docks the pane's window along the side of the screen it is docked to.
        /// </summary>
        private void Place()
        {
            var area = Screen.PrimaryScreen.WorkingArea;
            // Only a left dock is honoured. Top, bottom and floating positions are all placed
            // along the right edge at full screen height, unlike Office, which docks top and
            // bottom panes across the window.
            var left = DockPosition == MsoCTPDockPosition.msoCTPDockPositionLeft ? area.Left : area.Right - _width;
            _window.Bounds = new Rectangle(left, area.Top, _width, area.Height);
        }

        public void Dispose()
        {
            _window.Dispose();
        }
    }

    public class CustomTaskPaneCollection : List<CustomTaskPane>, IDisposable, ISupportInitialize
    {
        public CustomTaskPane Add(UserControl control, string title)
        {
            return Add(control, title, null);
        }

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control, title, window);
            Add(pane);
            return pane;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Dispose()
        {
            ForEach(x => x.Dispose());
            Clear();
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonFactory
    {
    }

    public class RibbonCollectionBase
    {
        public RibbonCollectionBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    using Microsoft.Office.Tools.Ribbon;

    public interface IFormRegion
    {
    }

    public class FormRegionCollectionBase : List<IFormRegion>
    {
        public FormRegionCollectionBase(IList<IFormRegion> list) : base(list)
        {
        }
    }

    public class Factory
    {
        public RibbonFactory GetRibbonFactory() => new RibbonFactory();

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object container, string name, string primaryCookie, object identifier)
        {
            return new CustomTaskPaneCollection();
        }
    }

    /// <summary>
    /// Caches an add-in's data between sessions; this runtime keeps none.
    /// </summary>
    public class CachedDataHost
    {
        public bool IsCacheInitialized => false;
        public void FillCachedData(object hostItem) { }
        public void StartCaching(object hostItem, string memberName) { }
        public void StopCaching(object hostItem, string memberName) { }
        public bool IsCached(object hostItem, string memberName) => false;
        public bool NeedsFill(object hostItem, string memberName) => false;
    }

    /// <summary>
    /// What Office's add-in runtime does for an add-in: Load runs its steps in the runtime's order
    /// and raises Startup, Unload raises Shutdown, GetHostItem hands out the host's objects and
    /// the host gets the ribbon object from GetRibbonExtensibility.
    /// </summary>
    public abstract class OutlookAddInBase : Component, ISupportInitialize
    {
        private readonly IServiceProvider _serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            _serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        protected CachedDataHost DataHost { get; } = null;

        public void Load()
        {
            Initialize();
            InitializeDataBindings();
            FinishInitialization();
        }

        public IRibbonExtensibility GetRibbonExtensibility()
        {
            return CreateRibbonExtensibilityObject();
        }

        public void Unload()
        {
            OnShutdown();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        protected T GetHostItem<T>(Type type, string cookie)
        {
            return (T)_serviceProvider.GetService(type);
        }

        public IList<IFormRegion> GetFormRegions()
        {
            return new List<IFormRegion>();
        }

        public FormRegionCollectionBase GetFormRegions(object windowOrInspector, Type formRegionCollectionType)
        {
            return (FormRegionCollectionBase)Activator.CreateInstance(formRegionCollectionType, GetFormRegions());
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
