/*
 * Hosts the browser control inside an Outlook custom task pane docked on the right, and manages
 * the pane's width and visibility. A static configuration, built once, sets a DPI-scaled default
 * width and a fixed collapsed width. InitializeTaskPane must run first, because every other method
 * returns early while TaskPane is null. Showing, collapsing and resizing all run through
 * SafeInvoke and share _previousWidth, which NotifyResized records so that an expand can restore a
 * width no smaller than the default.
 */
using System;
using System.Windows.Forms;
using GalsaRio.Forms;
using GalsaRio.BrowserHost;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using GalsaRio.OutlookLogics;
using GalsaRio.Infrastructure;
using System.Drawing;
using GalsaRio.Panes.Cross;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.Settings;

namespace GalsaRio.Panes
{
    public partial class BrowserPaneControl : BrowserUserControl
    {


        #region Initialization

        public const int CollapseWidth = 60;

        /// <summary>
        /// A single space passes the null-or-empty title check in InitializeTaskPane while showing
        /// no visible title.
        /// </summary>
        public const string EmptyTaskPaneTitle = " ";


        /// <summary>
        /// Widths are in pixels. The default of 361 is scaled by the screen DPI relative to 96,
        /// while the collapsed width of 70 is not scaled.
        /// </summary>
        public class BrowserPaneConfiguration
        {
            public int DefaultAppWidth { get; private set; }

            public int CollapsedWidth { get; private set; }
            public BrowserPaneConfiguration()
            {
                DefaultAppWidth = 361;
                CollapsedWidth = 70;

                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    // For example, at 144 DPI the scale is 1.5, so 361 × 1.5 = 541.5, which is
                    // truncated to 541.
                    double dpiScale = g.DpiX / 96.0;
                    DefaultAppWidth = (int)(DefaultAppWidth * dpiScale);
                }
            }
        }



        private static readonly BrowserPaneConfiguration _paneConfiguration;


        /// <summary>
        /// Measures the DPI once, when the type is first used; every instance shares the result.
        /// </summary>
        static BrowserPaneControl()
        {
            _paneConfiguration = new BrowserPaneConfiguration();
        }
        public BrowserPaneControl(
            SettingHub settings,
            I18nHelper i18nHelper
            )
            : base(settings, i18nHelper)
        {
        }


        public bool IsTaskPaneInitialized => TaskPane != null;
        #endregion


        /// <summary>
        /// Last pane width recorded by NotifyResized. It starts at 0, which the restore logic
        /// treats as smaller than the default, so the default width is used instead.
        /// </summary>
        private int _previousWidth;

        /// <summary>
        /// Replays NotifyResized with the same requested state; it is stored while the left mouse
        /// button is held and cleared by the next call made with the button released.
        /// </summary>
        private Action _onResizeCallBack;

        public event EventHandler OnShowPane;


       /// <summary>
       /// Creates the pane, attached to the given window when one is passed, docks it on the right,
       /// locks its dock position, applies the default width and focuses the control. The result
       /// can still be null if the collection returned none.
       /// </summary>
       public virtual CustomTaskPane InitializeTaskPane(CustomTaskPaneCollection taskPanes, string paneTitle = EmptyTaskPaneTitle, object window = null)
        {
            if (string.IsNullOrEmpty(paneTitle))
            {
                // Thrown for an empty title as well as a null one.
                throw new ArgumentNullException(nameof(paneTitle));
            }

            this.SafeInvoke(() =>
            {
                if (window == null)
                {
                    TaskPane = taskPanes.Add(this, paneTitle);
                }
                else
                {
                    TaskPane = taskPanes.Add(this, paneTitle, window);
                }

                if (TaskPane != null)
                {
                    TaskPane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
                    TaskPane.DockPositionRestrict = MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
                    TaskPane.Width = _paneConfiguration.DefaultAppWidth;
                    TaskPane.Control.Focus();
                }
            });
            return TaskPane;
        }

        /// <summary>
        /// True narrows the pane to the collapsed width. False widens it to the larger of the
        /// default and _previousWidth: with a default of 361, a previous width of 500 gives 500 and
        /// a previous width of 200 gives 361.
        /// </summary>
        public void CollapseOrExpand(bool isCurrentCollapsed)
        {
            if (TaskPane == null)
            {
                return;
            }

            this.SafeInvoke(() =>
            {
                var defaultWidth = _paneConfiguration.DefaultAppWidth;
                var collapsedWidth = _paneConfiguration.CollapsedWidth;

                if (isCurrentCollapsed)
                {
                    TaskPane.Width = collapsedWidth;
                }
                else
                {
                    TaskPane.Width = _previousWidth < defaultWidth ? defaultWidth : _previousWidth;
                }
            });

        }


      
        /// <summary>
        /// OnShowPane fires before the width changes. A hidden pane always reopens at the default
        /// width whatever the argument says; a visible pane called with false keeps the larger of
        /// its previous width and the default.
        /// </summary>
        public void ShowPane(bool openWithDefaultWidth = true)
        {

            if(TaskPane == null)
            {
                return;
            }

            this.SafeInvoke(() =>
            {

                OnShowPane?.Invoke(this, EventArgs.Empty);
            
                if (!TaskPane.Visible)
                {
                    openWithDefaultWidth = true;
                }

                TaskPane.Width = openWithDefaultWidth
                    ? _paneConfiguration.DefaultAppWidth
                    : (_previousWidth < _paneConfiguration.DefaultAppWidth ? _paneConfiguration.DefaultAppWidth : _previousWidth);
                TaskPane.Visible = true;
            });


        }

        /// <summary>
        /// Resets the width only when the pane is hidden and not already at the default. It then
        /// shows the pane and shows the spinner until the browser reports it has loaded.
        /// </summary>
        public void RibbonShowPane()
        {

            if (TaskPane == null)
            {
                return;
            }

            this.SafeInvoke(() =>
            {
                OnShowPane?.Invoke(this, EventArgs.Empty);
                if (!TaskPane.Visible && TaskPane.Width != _paneConfiguration.DefaultAppWidth)
                {
                    TaskPane.Width = _paneConfiguration.DefaultAppWidth;
                }

                TaskPane.Visible = true;
                if (IsBrowserLoaded)
                {
                    HideSpinner();
                }
                else
                {
                    ShowSpinner();
                }
                Logger.Instance.Info($"active panel", $"visibility is [{TaskPane.Visible.ToString().ToLower()}]");
            });
        }

        public void HidePane()
        {
            if(TaskPane == null)
            {
                return;
            }
            this.SafeInvoke(() =>
            {
                TaskPane.Visible = false;
            });
        }

        /// <summary>
        /// With the left button released, Collapsed and Expanded set their matching widths, and a
        /// null or other state leaves the width as it is. While the left button is held, the width
        /// is not touched; a replay of this call is stored instead.
        /// </summary>
        public void NotifyResized(PaneResizedNotificationPayload request)
        {
            if (TaskPane == null)
            {
                return;
            }
            this.SafeInvoke(() =>
            {
                // MouseButtons is the current global button state, so Left combined with another
                // button also counts as released here.
                if (MouseButtons != MouseButtons.Left)
                {
                    if (request.NextState != null)
                    {
                        if (request.NextState == AddInPanelState.Collapsed)
                        {
                            TaskPane.Width = _paneConfiguration.CollapsedWidth;
                        }
                        else if (request.NextState == AddInPanelState.Expanded)
                        {
                            TaskPane.Width = _paneConfiguration.DefaultAppWidth;
                        }
                    }
                    _onResizeCallBack = null;

                }
                else
                {
                    if (MouseButtons == MouseButtons.Left)
                    {
                        _onResizeCallBack = () => { NotifyResized(new PaneResizedNotificationPayload() { NextState = request.NextState }); };
                    }
                }
                // Recorded even mid-drag, so a later expand can restore a dragged width that is
                // wider than the default.
                _previousWidth = TaskPane.Width;
            });
        }
    }
}
