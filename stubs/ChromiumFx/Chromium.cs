// Stand-in for the ChromiumFx browser engine binding: the engine is a renderer these machines
// lack, so nothing is rendered and no script runs. It holds only the types and members that the
// browser host (001) and the browser sub-process (009) call. A caller plays the engine, the page
// and the user: it raises the handlers' events through their Raise methods and reads what the
// page would have received.
using System;
using System.Collections.Generic;
using Chromium.Event;

namespace Chromium
{
    public static class CfxRuntime
    {
        public static string LibCefDirPath { get; set; }

        /// <summary>
        /// A process started without a sub-process type has no sub-process work: -1, at once.
        /// </summary>
        public static int ExecuteProcess()
        {
            return -1;
        }

        /// <summary>
        /// Does nothing in this stub, unlike ChromiumFx, where Shutdown shuts the CEF framework
        /// down.
        /// </summary>
        public static void Shutdown()
        {
        }
    }

    public enum CfxLogSeverity
    {
        Verbose = 1,
        Error = 4
    }

    public enum CfxErrorCode
    {
        FileNotFound = -6
    }

    [Flags]
    public enum CfxV8PropertyAttribute
    {
        None = 0
    }

    [Flags]
    public enum WindowStyle : uint
    {
        WS_OVERLAPPEDWINDOW = 0x00CF0000,
        WS_CLIPSIBLINGS = 0x04000000,
        WS_CLIPCHILDREN = 0x02000000,
        WS_VISIBLE = 0x10000000
    }

    public class CfxSettings
    {
        public string LocalesDirPath { get; set; }
        public string ResourcesDirPath { get; set; }
        public string LogFile { get; set; }
        public CfxLogSeverity LogSeverity { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public string CachePath { get; set; }
        public string BrowserSubprocessPath { get; set; }
    }

    public class CfxCommandLine
    {
        public Dictionary<string, string> Switches { get; } = new Dictionary<string, string>();

        public void AppendSwitchWithValue(string name, string value)
        {
            Switches[name] = value;
        }
    }

    public class CfxWindowInfo
    {
        public WindowStyle Style { get; set; }
        public IntPtr ParentWindow { get; set; }
        public string WindowName { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class CfxClient
    {
    }

    public class CfxBrowserSettings
    {
    }

    public class CfxPoint
    {
    }

    public class CfxFrame
    {
        public string Name { get; set; } = string.Empty;

        public string Url { get; set; }
    }

    public class CfxBrowser
    {
        private readonly Action _reload;

        public CfxBrowser(Action reload)
        {
            _reload = reload;
        }

        public CfxFrame MainFrame { get; } = new CfxFrame();

        /// <summary>
        /// Runs only the delegate the caller gave the constructor, unlike ChromiumFx, where Reload
        /// has the engine load the browser's current page again.
        /// </summary>
        public void Reload()
        {
            _reload();
        }
    }

    /// <summary>
    /// The engine's side of a browser: with no renderer, focus and developer tools do nothing.
    /// </summary>
    public class CfxBrowserHost
    {
        public void SendFocusEvent(bool setFocus)
        {
        }

        public void ShowDevTools(CfxWindowInfo windowInfo, CfxClient client, CfxBrowserSettings settings, CfxPoint inspectElementAt)
        {
        }
    }

    public class CfxDownloadItem
    {
        public string OriginalUrl { get; set; }
    }

    public class CfxBeforeDownloadCallback
    {
        public string DownloadPath { get; private set; }

        public bool? ShowDialog { get; private set; }

        /// <summary>
        /// Only records the path and the dialog flag for the caller to read, unlike ChromiumFx,
        /// where Continue lets the engine go on with the download to that path, or ask the user
        /// with a save dialog when showDialog is true.
        /// </summary>
        public void Continue(string downloadPath, bool showDialog)
        {
            DownloadPath = downloadPath;
            ShowDialog = showDialog;
        }
    }

    /// <summary>
    /// The items of a context menu: engine items as the caller builds them, then the host's.
    /// </summary>
    public class CfxMenuModel
    {
        public List<KeyValuePair<int, string>> Items { get; } = new List<KeyValuePair<int, string>>();

        public int Count => Items.Count;

        public bool AddItem(int commandId, string label)
        {
            Items.Add(new KeyValuePair<int, string>(commandId, label));
            return true;
        }

        public bool AddSeparator()
        {
            return AddItem(-1, string.Empty);
        }

        public int GetIndexOf(int commandId)
        {
            return Items.FindIndex(x => x.Key == commandId);
        }

        public bool RemoveAt(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return false;
            }

            Items.RemoveAt(index);
            return true;
        }

        public string GetLabelAt(int index)
        {
            return index >= 0 && index < Items.Count ? Items[index].Value : string.Empty;
        }
    }

    public class CfxLifeSpanHandler
    {
        public event EventHandler<CfxOnBeforePopupEventArgs> OnBeforePopup;

        public void RaiseBeforePopup(object sender, CfxOnBeforePopupEventArgs e) => OnBeforePopup?.Invoke(sender, e);
    }

    public class CfxLoadHandler
    {
        public event EventHandler<CfxOnLoadStartEventArgs> OnLoadStart;
        public event EventHandler<CfxOnLoadErrorEventArgs> OnLoadError;
        public event EventHandler<CfxOnLoadEndEventArgs> OnLoadEnd;

        public void RaiseLoadStart(object sender, CfxOnLoadStartEventArgs e) => OnLoadStart?.Invoke(sender, e);

        public void RaiseLoadError(object sender, CfxOnLoadErrorEventArgs e) => OnLoadError?.Invoke(sender, e);

        public void RaiseLoadEnd(object sender, CfxOnLoadEndEventArgs e) => OnLoadEnd?.Invoke(sender, e);
    }

    public class CfxDisplayHandler
    {
        public event EventHandler<CfxOnTitleChangeEventArgs> OnTitleChange;

        public void RaiseTitleChange(object sender, CfxOnTitleChangeEventArgs e) => OnTitleChange?.Invoke(sender, e);
    }

    public class CfxDownloadHandler
    {
        public event EventHandler<CfxOnBeforeDownloadEventArgs> OnBeforeDownload;

        public void RaiseBeforeDownload(object sender, CfxOnBeforeDownloadEventArgs e) => OnBeforeDownload?.Invoke(sender, e);
    }

    public class CfxFocusHandler
    {
        public event EventHandler<CfxOnGotFocusEventArgs> OnGotFocus;

        public void RaiseGotFocus(object sender, CfxOnGotFocusEventArgs e) => OnGotFocus?.Invoke(sender, e);
    }

    public class CfxContextMenuHandler
    {
        public event EventHandler<CfxOnBeforeContextMenuEventArgs> OnBeforeContextMenu;
        public event EventHandler<CfxOnContextMenuCommandEventArgs> OnContextMenuCommand;

        public void RaiseBeforeContextMenu(object sender, CfxOnBeforeContextMenuEventArgs e) => OnBeforeContextMenu?.Invoke(sender, e);

        public void RaiseContextMenuCommand(object sender, CfxOnContextMenuCommandEventArgs e) => OnContextMenuCommand?.Invoke(sender, e);
    }
}

namespace Chromium.Event
{
    public class CfxOnBeforeCommandLineProcessingEventArgs : EventArgs
    {
        public CfxCommandLine CommandLine { get; set; }
    }

    public class CfxOnGotFocusEventArgs : EventArgs
    {
    }

    public class CfxOnTitleChangeEventArgs : EventArgs
    {
        public string Title { get; set; }
    }

    public class CfxOnBeforeDownloadEventArgs : EventArgs
    {
        public CfxDownloadItem DownloadItem { get; set; }

        public string SuggestedName { get; set; }

        public CfxBeforeDownloadCallback Callback { get; set; } = new CfxBeforeDownloadCallback();
    }

    public class CfxOnLoadStartEventArgs : EventArgs
    {
        public CfxFrame Frame { get; set; }
    }

    public class CfxOnLoadEndEventArgs : EventArgs
    {
        public CfxFrame Frame { get; set; }

        public int HttpStatusCode { get; set; }
    }

    public class CfxOnLoadErrorEventArgs : EventArgs
    {
        public CfxFrame Frame { get; set; }

        public CfxErrorCode ErrorCode { get; set; }

        public string ErrorText { get; set; }

        public string FailedUrl { get; set; }
    }

    public class CfxOnBeforePopupEventArgs : EventArgs
    {
        public string TargetUrl { get; set; }

        public string TargetFrameName { get; set; }

        public bool ReturnValue { get; private set; }

        public void SetReturnValue(bool returnValue)
        {
            ReturnValue = returnValue;
        }
    }

    public class CfxOnBeforeContextMenuEventArgs : EventArgs
    {
        public CfxMenuModel Model { get; set; } = new CfxMenuModel();
    }

    public class CfxOnContextMenuCommandEventArgs : EventArgs
    {
        public CfxBrowser Browser { get; set; }

        public int CommandId { get; set; }
    }
}
