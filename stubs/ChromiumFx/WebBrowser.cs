// Stand-in for the ChromiumFx Windows Forms browser control: it renders nothing and runs no
// script. LoadUrl raises the load events for a local file, ExecuteJavascript keeps the scripts
// the page would have received, and the functions added to GlobalObject can be invoked by a
// caller playing the page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser.Event;

namespace Chromium.WebBrowser
{
    public enum JSInvokeMode
    {
        Inherit = 0
    }

    public class ChromiumWebBrowser : Control
    {
        public static event Action<OnBeforeCfxInitializeEventArgs> OnBeforeCfxInitialize;

        public static event Action<CfxOnBeforeCommandLineProcessingEventArgs> OnBeforeCommandLineProcessing;

        public static CfxSettings Settings { get; private set; }

        public static CfxCommandLine CommandLine { get; private set; }

        /// <summary>
        /// Lets the handlers fill the engine's settings and command line, as the engine asks for
        /// them when it starts.
        /// </summary>
        public static void Initialize()
        {
            Settings = new CfxSettings();
            OnBeforeCfxInitialize?.Invoke(new OnBeforeCfxInitializeEventArgs { Settings = Settings });
            CommandLine = new CfxCommandLine();
            OnBeforeCommandLineProcessing?.Invoke(new CfxOnBeforeCommandLineProcessingEventArgs { CommandLine = CommandLine });
        }

        public ChromiumWebBrowser()
        {
            Browser = new CfxBrowser(() => LoadUrl(Browser.MainFrame.Url));
        }

        public JSInvokeMode RemoteCallbackInvokeMode { get; set; }

        public CfxBrowser Browser { get; }

        public CfxBrowserHost BrowserHost { get; } = new CfxBrowserHost();

        public JSObject GlobalObject { get; } = new JSObject();

        public CfxLifeSpanHandler LifeSpanHandler { get; } = new CfxLifeSpanHandler();

        public CfxLoadHandler LoadHandler { get; } = new CfxLoadHandler();

        public CfxDisplayHandler DisplayHandler { get; } = new CfxDisplayHandler();

        public CfxDownloadHandler DownloadHandler { get; } = new CfxDownloadHandler();

        public CfxFocusHandler FocusHandler { get; } = new CfxFocusHandler();

        public CfxContextMenuHandler ContextMenuHandler { get; } = new CfxContextMenuHandler();

        /// <summary>
        /// The scripts given to ExecuteJavascript, in order: what the page would have run.
        /// </summary>
        public List<string> ExecutedScripts { get; } = new List<string>();

        public void ExecuteJavascript(string code, string scriptUrl = null, int startLine = 0)
        {
            lock (ExecutedScripts)
            {
                ExecutedScripts.Add(code);
            }
        }

        /// <summary>
        /// Loads the main frame: the load ends with status 200 when the url names a file that
        /// exists (its query left aside), and fails otherwise.
        /// </summary>
        public void LoadUrl(string url)
        {
            var frame = Browser.MainFrame;
            frame.Url = url;
            LoadHandler.RaiseLoadStart(this, new CfxOnLoadStartEventArgs { Frame = frame });

            var path = (url ?? string.Empty).Split('?')[0].Replace('\\', '/');
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = new Uri(path).LocalPath;
            }

            if (path.Length > 0 && File.Exists(path))
            {
                LoadHandler.RaiseLoadEnd(this, new CfxOnLoadEndEventArgs { Frame = frame, HttpStatusCode = 200 });
            }
            else
            {
                LoadHandler.RaiseLoadError(this, new CfxOnLoadErrorEventArgs
                {
                    Frame = frame,
                    ErrorCode = CfxErrorCode.FileNotFound,
                    ErrorText = "ERR_FILE_NOT_FOUND",
                    FailedUrl = url
                });
            }
        }
    }

    /// <summary>
    /// An object the page sees under a name, holding the objects and functions added to it.
    /// </summary>
    public class JSObject
    {
        public Dictionary<string, JSObject> Objects { get; } = new Dictionary<string, JSObject>();

        public Dictionary<string, JSFunction> Functions { get; } = new Dictionary<string, JSFunction>();

        public JSObject AddObject(string name)
        {
            return Objects[name] = new JSObject();
        }

        public JSFunction AddFunction(string name)
        {
            return Functions[name] = new JSFunction();
        }
    }

    public class JSFunction
    {
        public event EventHandler<CfrV8HandlerExecuteEventArgs> Execute;

        /// <summary>
        /// What the page's call does: raises Execute with the arguments and gives back the value
        /// the handler set, or throws the exception it set.
        /// </summary>
        public CfrV8Value Invoke(params CfrV8Value[] arguments)
        {
            var e = new CfrV8HandlerExecuteEventArgs(CfrV8Value.CreateObject(null), arguments);
            Execute?.Invoke(this, e);
            if (e.Exception != null)
            {
                throw new Exception(e.Exception);
            }

            return e.ReturnValue;
        }
    }
}

namespace Chromium.WebBrowser.Event
{
    public class OnBeforeCfxInitializeEventArgs : EventArgs
    {
        public CfxSettings Settings { get; set; }
    }
}
