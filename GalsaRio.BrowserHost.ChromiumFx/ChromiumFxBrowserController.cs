/*
 * Wraps a ChromiumFx ChromiumWebBrowser as an IBrowserController. It exposes the browser as a
 * WinForms control and turns its CEF handler callbacks into the library-neutral
 * BrowserControllerEvents. The constructor subscribes once to the core's life-span, load, display,
 * download and focus handlers. Each handler copies the CEF arguments into a plain event-args
 * object and raises it through Events. Where CEF expects an answer, as for popups and downloads,
 * the handler reads the subscriber's decision back from that same object. Internal hooks let other
 * components raise reload and context-menu events, and commands such as loading a URL pass
 * straight to the core.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium;
using Chromium.Event;
using GalsaRio.BrowserHost.ContextMenus;
using GalsaRio.BrowserHost.EventHandling;
using Logger = GalsaRio.Infrastructure.Logger;

namespace GalsaRio.BrowserHost.ChromiumFx
{
    public class ChromiumFxBrowserController : IBrowserController, IDisposable
    {
        public Control Browser => _core;

        /// <summary>
        /// Initialized before the constructor body runs, so the handlers hooked there always find a
        /// non-null Events to raise on.
        /// </summary>
        public BrowserControllerEvents Events { get; } = new BrowserControllerEvents();

        public ChromiumFxBrowserController(Chromium.WebBrowser.ChromiumWebBrowser core)
        {
            _core = core;
            HookEvents();
        }

        private void HookEvents()
        {
            // A null core leaves the controller with no subscriptions, so none of the translated
            // events are ever raised.
            if (_core != null)
            {
                _core.LifeSpanHandler.OnBeforePopup += LifeSpanHandler_OnBeforePopup;
                _core.LoadHandler.OnLoadStart += LoadHandler_OnLoadStart;
                _core.LoadHandler.OnLoadError += LoadHandler_LoadError;
                _core.LoadHandler.OnLoadEnd += LoadHandler_OnLoadEnd;
                _core.DisplayHandler.OnTitleChange += DisplayHandler_OnTitleChange;
                _core.DownloadHandler.OnBeforeDownload += DownloadHandler_OnBeforeDownload;
                // Every focus gain re-sends focus to the browser host through
                // FixTouchScreenDeviceInputIssue.
                _core.FocusHandler.OnGotFocus += (object o, CfxOnGotFocusEventArgs e) =>
                {
                    FixTouchScreenDeviceInputIssue();
                };
            }
        }

        private void FixTouchScreenDeviceInputIssue()
        {
            try
            {
                if (_core != null && !_contentBrowserGotFocused)
                {
                    // The flag is raised before SendFocusEvent and cleared after it, so a focus
                    // notification that arrives while the event is being sent returns without
                    // sending another.
                    _contentBrowserGotFocused = true;
                    var host = _core.BrowserHost;
                    if (host != null)
                    {
                        host.SendFocusEvent(true);
                        _contentBrowserGotFocused = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so an exception here never propagates back into the
                // CEF focus callback.
                Logger.Instance.Error(nameof(FixTouchScreenDeviceInputIssue), ex);
            }
        }

        private void DisplayHandler_OnTitleChange(object sender, CfxOnTitleChangeEventArgs e)
        {
            var eventArgs = new BrowserTitleChangedEventArgs { Title = e.Title };

            Events.OnTitleChanged(sender, eventArgs);
        }

        private void DownloadHandler_OnBeforeDownload(object sender, CfxOnBeforeDownloadEventArgs e)
        {
            // DownloadItem may be null, in which case a null URL is passed to subscribers.
            var eventArgs = new BrowserStartDownloadingEventArgs(e.DownloadItem?.OriginalUrl)
            {
                SuggestedName = e.SuggestedName,
            };

            Events.OnStartDownloading(sender, eventArgs);

            // Continue is called only when a subscriber set ShowDialog, so the dialog flag passed
            // is always true. With SuggestedName left null, the dialog opens with the name
            // "download".
            if (eventArgs.ShowDialog)
            {
                e
                    .Callback
                    .Continue(eventArgs.SuggestedName ?? "download", eventArgs.ShowDialog);
            }
        }

        private void LoadHandler_OnLoadEnd(object sender, CfxOnLoadEndEventArgs e)
        {
            Events.OnLoadEnd(
                sender,
                new BrowserLoadingEndEventArgs
                {
                    FrameUrl = e.Frame?.Url,
                    HttpStatusCode = e.HttpStatusCode
                });
        }

        private void LoadHandler_LoadError(object sender, CfxOnLoadErrorEventArgs e)
        {
            Events.OnLoadError(
                sender, new BrowserLoadingErrorEventArgs
                {
                    ErrorCode = (int)e.ErrorCode,
                    ErrorText = e.ErrorText,
                    FailedUrl = e.FailedUrl
                });
        }

        private void LoadHandler_OnLoadStart(object sender, CfxOnLoadStartEventArgs e)
        {
            Events.OnLoadStarted(
                sender,
                new BrowserLoadingStartedEventArgs
                {
                    FrameName = e.Frame.Name,
                    Url = e.Frame.Url
                });
        }

        private void LifeSpanHandler_OnBeforePopup(object sender, CfxOnBeforePopupEventArgs e)
        {
            var args = new BeforePopupDisplayEventArgs
            {
                TargetUrl = e.TargetUrl, TargetFrameName = e.TargetFrameName
            };
            Events?.OnBeforePopupDisplay(sender, args);

            // Handled becomes CEF's return value, and a true value tells CEF not to create the
            // popup itself.
            e.SetReturnValue(args.Handled);
        }

        internal void OnBrowserReloaded(string url, string targetFrameName)
        {
            var eventArgs = new BrowserReloadedEventArgs
            {
                TargetUrl = url,
                TargetFrameName = targetFrameName
            };

            Events?.OnBrowserReloaded(this, eventArgs);
        }

        /// <summary>
        /// Raises the event with a fresh args object and returns its Menus, so subscribers
        /// contribute items by filling that collection. The browser argument is not used.
        /// </summary>
        internal IEnumerable<ContextMenuItem> OnBeforeContextMenuAdded(object browser)
        {
            var eventArgs = new BeforeBrowserContextMenuAddedEventArgs();

            Events?.OnBeforeContextMenuAdded(this, eventArgs);

            return eventArgs.Menus;
        }

        public void ExecuteJavascript(ExecuteJavaScriptRequest request)
        {
            _core.ExecuteJavascript(request.Code, request.Url, request.Line);
        }

        public void LoadUrl(string url)
        {
            _core.LoadUrl(url);
        }

        public void ShowDevTools()
        {
        }

        public IBrowserInterProcessCommunicator RegisterInteraction<TJsFunctionsHandler>(
            TJsFunctionsHandler exports)
            where TJsFunctionsHandler : Infrastructure.Interactions.IJsFunctionsHandler
        {
            var communicator =
                new ChromiumFxInterProcessCommunicator<TJsFunctionsHandler>(exports, _core);

            // Exceptions reported by the communicator are re-raised on Events with this controller
            // as the sender.
            communicator.UnHandledExceptionOccured += (o, e) =>
            {
                Events.OnInterProcessExecutionExceptionOccured(this, e);
            };

            return communicator;
        }

        public void Dispose()
        {
            if (_core != null)
            {
                _core.Dispose();
            }
        }

        private readonly Chromium.WebBrowser.ChromiumWebBrowser _core;
        /// <summary>
        /// Set only while FixTouchScreenDeviceInputIssue is sending focus to the host.
        /// </summary>
        private bool _contentBrowserGotFocused;
    }
}
