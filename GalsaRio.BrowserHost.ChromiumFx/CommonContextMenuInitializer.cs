/*
 * Customises one browser's Chromium context menu by subscribing to its handler's events on
 * construction. Before each menu opens, the back, forward, print and view-source entries are
 * removed. Items from the controller and items registered through Add are then appended. When a
 * command is chosen, inspect, reload and attach-debugger are handled directly. Any other id goes
 * to the registered item whose most recently created id matches it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Chromium.Event;
using Chromium.WebBrowser;
using GalsaRio.BrowserHost.ContextMenus;
using Chromium;

namespace GalsaRio.BrowserHost.ChromiumFx
{
    public class CommonContextMenuInitializer
    {
        private const int BACK_MENU_COMMAND_ID = 100;
        private const int FORWARD_MENU_COMMAND_ID = 101;
        private const int PRINT_MENU_COMMAND_ID = 131;
        private const int VIEW_SOURCE_MENU_COMMAND_ID = 132;
        private readonly ChromiumWebBrowser _browser;

        /// <summary>
        /// Each id is looked up and removed from the default model before every menu opens.
        /// </summary>
        int[] _menuCommandIdsToRemove = new int[] { BACK_MENU_COMMAND_ID, FORWARD_MENU_COMMAND_ID, PRINT_MENU_COMMAND_ID, VIEW_SOURCE_MENU_COMMAND_ID };

        private readonly ChromiumFxBrowserController _controller;
        /// <summary>
        /// Each item's Id is filled in only when its Creator runs during a menu build, so it stays
        /// 0 until the first menu opens.
        /// </summary>
        private readonly List<CustomizedContextMenuItem> _others;
        public CommonContextMenuInitializer(ChromiumWebBrowser browser, ChromiumFxBrowserController controller)
        {
            _controller = controller;
            _browser = browser;
            _others = new List<CustomizedContextMenuItem>();

            // Every instance subscribes again, so creating two instances for one browser runs both
            // sets of menu edits and command handling.
            browser.ContextMenuHandler.OnBeforeContextMenu += ContextMenuHandler_OnBeforeContextMenu;
            browser.ContextMenuHandler.OnContextMenuCommand += ContextMenuHandler_OnContextMenuCommand;
        }

        private void ContextMenuHandler_OnContextMenuCommand(object sender, CfxOnContextMenuCommandEventArgs e)
        {
            // The inspect, reload and attach-debugger ids are handled here ahead of the registered items, so an added item
            // reusing one of them never reaches its own handler.
            if (e.CommandId == CommandIds.ContextCommand_Inspect)
            {
                // Dev tools open as a visible top-level window with no parent, at 200,200 and
                // sized 800x600.
                CfxWindowInfo info = new CfxWindowInfo();
                info.Style = WindowStyle.WS_OVERLAPPEDWINDOW | WindowStyle.WS_CLIPCHILDREN | WindowStyle.WS_CLIPSIBLINGS | WindowStyle.WS_VISIBLE;
                info.ParentWindow = IntPtr.Zero;
                info.WindowName = _controller.Events.OnGetUITextLocalization("InspectFormTitle");
                info.X = 200;
                info.Y = 200;
                info.Width = 800;
                info.Height = 600;

                _browser.BrowserHost.ShowDevTools(info, new CfxClient(), new CfxBrowserSettings(), null);
            }
            else if (e.CommandId == CommandIds.ContextCommand_Reload)
            {
                e.Browser.Reload();
                // The controller is notified right after the reload is requested, with the main
                // frame's URL and name read at that moment.
                _controller.OnBrowserReloaded(e.Browser.MainFrame.Url, e.Browser.MainFrame.Name);
            }
            else if (e.CommandId == CommandIds.ContextCommand_AttachDebugger)
            {
                if (!Debugger.IsAttached)
                {
                    Debugger.Launch();
                }
            }
            else
            {
                // The match uses the Id stored during the last menu build; if two registered items
                // share an id, the one registered first wins.
                var item = _others.FirstOrDefault(it => it.Id == e.CommandId);
                if (item != null)
                {
                    item.Handler.Invoke(_browser, e);
                }
            }
        }

        private void ContextMenuHandler_OnBeforeContextMenu(object sender, CfxOnBeforeContextMenuEventArgs e)
        {
            // RemoveMenus edits the model in place and returns that same object.
            var model = RemoveMenus(e.Model);
            // A separator is added only when some default entries remain, so an emptied menu does
            // not begin with one.
            if (model.Count > 0)
            {
                model.AddSeparator();
            }
            // A null result adds nothing; entries marked Separator become separators and all
            // others are added by id and label.
            var items = _controller.OnBeforeContextMenuAdded(_browser);
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item.Separator)
                    {
                        model.AddSeparator();
                    }
                    else
                    {
                        model.AddItem(item.Id, item.Label);
                    }
                }
            }

            foreach (var item in _others)
            {
                // Creator runs on every menu opening and may return a different id each time, so
                // the id is stored for the command handler to match.
                var menuItem = item.Creator.Invoke(e);
                model.AddItem(menuItem.Id, menuItem.Label);
                item.Id = menuItem.Id;

            }
        }

        private CfxMenuModel RemoveMenus(CfxMenuModel model)
        {
            foreach (var id in _menuCommandIdsToRemove)
            {
                var index = model.GetIndexOf(id);
                model.RemoveAt(index);
            }
            // After the removals, a first entry with an empty label is dropped so the menu does
            // not begin with it.
            if (model.GetLabelAt(0) == string.Empty)
            {
                model.RemoveAt(0);
            }
            return model;
        }

        public static CommonContextMenuInitializer RegisterFor(ChromiumWebBrowser browser, ChromiumFxBrowserController controller)
        {
            return new CommonContextMenuInitializer(browser, controller);
        }

        /// <summary>
        /// Returns this so that calls can be chained after RegisterFor; registered items appear in
        /// registration order after the controller's items.
        /// </summary>
        public CommonContextMenuInitializer Add(Func<CfxOnBeforeContextMenuEventArgs, ContextMenuItem> adder, Action<ChromiumWebBrowser, CfxOnContextMenuCommandEventArgs> handler)
        {
            _others.Add(new CustomizedContextMenuItem { Handler = handler, Creator = adder });
            return this;
        }
    }

    public class CustomizedContextMenuItem
    {
        public int Id { get; set; }
        public Action<ChromiumWebBrowser, CfxOnContextMenuCommandEventArgs> Handler { get; set; }

        public Func<CfxOnBeforeContextMenuEventArgs, ContextMenuItem> Creator { get; set; }
    }
}
