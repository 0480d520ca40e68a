/*
 * Sets up the ChromiumFx runtime and creates browser controls on top of it. Init must run first in
 * the browser process. It points CfxRuntime at the CEF libraries, subscribes to the static
 * pre-initialization events and calls ChromiumWebBrowser.Initialize. That call raises those
 * events, which fill in the settings and command-line switches from the paths and the stored
 * InitOptions. CreateBrowserControl also reads those options, so it depends on Init having run.
 * ExecuteProcess is the entry point for CEF subprocesses, and ShutDown closes the runtime.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using Chromium.WebBrowser;
using Chromium.WebBrowser.Event;
using GalsaRio.Infrastructure;

namespace GalsaRio.BrowserHost.ChromiumFx
{
    public class ChromiumFxBrowserHost : IBrowserHost
    {
        public ChromiumFxBrowserHost(ChromiumFxPaths paths)
        {
            if (paths == null)
            {
                throw new ArgumentNullException(nameof(paths));
            }

            _paths = paths;
        }

        public void Init(InitOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            _initOptions = options;

            // The library path is set before Initialize, because initialization loads CEF from it.
            CfxRuntime.LibCefDirPath = _paths.CefLibPath();
            ChromiumWebBrowser.OnBeforeCfxInitialize += ChromiumWebBrowser_OnBeforeCfxInitialize;
            ChromiumWebBrowser.OnBeforeCommandLineProcessing +=
                ChromiumWebBrowser_OnBeforeCommandLineProcessing;
            ChromiumWebBrowser.Initialize();
        }

        private void ChromiumWebBrowser_OnBeforeCommandLineProcessing(
            CfxOnBeforeCommandLineProcessingEventArgs e)
        {
            e.CommandLine.AppendSwitchWithValue(
                "allow-access-from-files", "allow-access-from-files");
            e.CommandLine.AppendSwitchWithValue(
                "enable-media-stream", "1");
        }

        private void ChromiumWebBrowser_OnBeforeCfxInitialize(OnBeforeCfxInitializeEventArgs e)
        {
            e.Settings.LocalesDirPath = _paths.CefLocalesPath();
            e.Settings.ResourcesDirPath = _paths.CefResourcesPath();
            e.Settings.LogFile = _paths.LogFile();
            // Debug logging raises the severity to Verbose; otherwise only errors reach LogFile.
            e.Settings.LogSeverity =
                _initOptions.EnableBrowserDebugLog
                    ? CfxLogSeverity.Verbose
                    : CfxLogSeverity.Error;
            e.Settings.RemoteDebuggingPort = _initOptions.RemoteDebuggingPort;
            e.Settings.CachePath = _paths.BrowserCachePath().AssertDirectoryWritable();
            e.Settings.BrowserSubprocessPath = _initOptions.BrowserSubProcessFile;
        }

        public IBrowserController CreateBrowserControl()
        {
            var core = new ChromiumWebBrowser
            {
                Dock = DockStyle.Fill,
                Location = new Point(0, 0),
                RemoteCallbackInvokeMode = JSInvokeMode.Inherit
            };

            var control = new ChromiumFxBrowserController(core);

            // Context menus are attached only when enabled, and they are registered with both the
            // core and its controller.
            if (_initOptions.EnableContextMenu)
            {
                CommonContextMenuInitializer.RegisterFor(core, control);
            }

            return control;
        }

        public void ExecuteProcess()
        {
            // This path does not go through Init, so the library path is set here as well.
            CfxRuntime.LibCefDirPath = _paths.CefLibPath();

            var failed = false;

            try
            {
                CfxRuntime.ExecuteProcess();
            }
            catch (Exception ex)
            {
                failed = true;

                Logger.Instance.Error(nameof(ExecuteProcess), ex);
            }

            // A failed first attempt is logged and retried once after 500 ms. An exception from
            // the retry is not caught and leaves this method.
            if (failed)
            {
                Thread.Sleep(500);

                CfxRuntime.ExecuteProcess();
            }
        }

        public void ShutDown()
        {
            CfxRuntime.Shutdown();
        }

        private readonly ChromiumFxPaths _paths;
        private InitOptions _initOptions;

        /// <summary>
        /// Read inside Init's settings callback and by CreateBrowserControl, so these values must
        /// be set before Init is called. RemoteDebuggingPort is passed to CEF unchanged.
        /// </summary>
        public class InitOptions
        {
            public bool EnableContextMenu { get; set; } 
            
            public bool EnableBrowserDebugLog { get; set; } 
            
            public int RemoteDebuggingPort { get; set; }

            public string BrowserSubProcessFile { get; set; }
        }
    }
}
