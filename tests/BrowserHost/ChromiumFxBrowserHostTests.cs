/*
 * Tests ChromiumFxBrowserHost's bridge between the page and .NET. Each test builds a controller
 * over a fresh temp folder, registers PageExports, and calls the page-side
 * _pluginInteractor.emitAction function directly with a method name and arguments. Methods marked
 * ClientMethod can be reached from the page. Sync methods return their value, or throw, to the
 * caller; async ones take a ClientMethodAsyncRequestPayloadBase payload and post a JSON result
 * under its callbackId through PostCallback. The remaining tests cover the loading events raised
 * for file URLs and the context menu built through BeforeBrowserContextMenuAdded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Chromium;
using Chromium.Event;
using Chromium.Remote;
using Chromium.WebBrowser;
using GalsaRio.BrowserHost;
using GalsaRio.BrowserHost.ChromiumFx;
using GalsaRio.BrowserHost.ContextMenus;
using GalsaRio.BrowserHost.EventHandling;
using GalsaRio.Infrastructure.Interactions;
using Xunit;

namespace GalsaRio.Tests.BrowserHost
{
    public class ChromiumFxBrowserHostTests
    {
        /// <summary>
        /// The base class carries the callbackId and the page function; Name is filled from the
        /// JSON "name" field.
        /// </summary>
        public class LookupPayload : ClientMethodAsyncRequestPayloadBase
        {
            public string Name { get; set; }
        }

        public class PageExports : IJsFunctionsHandler
        {
            /// <summary>
            /// Each post is recorded as the callback id, a space, then the JSON result.
            /// </summary>
            public readonly List<string> Posted = new List<string>();

            /// <summary>
            /// The scope and function named here are the ones Emit looks up on the page's global
            /// object.
            /// </summary>
            public JsFunction Entry => new JsFunction { Scope = "_pluginInteractor", FunctionName = "emitAction" };

            public void PostCallback(string callbackId, string parameters) => Posted.Add(callbackId + " " + parameters);

            [ClientMethod]
            public bool IsReady(string args) => args == "{\"x\":1}";

            [ClientMethod]
            public bool IsBroken(string args) => throw new InvalidOperationException("no line");

            [ClientMethod]
            public Task<string> Lookup(LookupPayload payload) => Task.FromResult("found " + payload.Name);

            [ClientMethod]
            public void Subscribe(LookupPayload payload) => payload.GetCallbackFunction()(new { state = "on" });

            [ClientMethod]
            public async Task<int> Fail(LookupPayload payload) => throw new InvalidOperationException("no line");

            /// <summary>
            /// Without ClientMethod it cannot be called: emitAction returns null for this name.
            /// </summary>
            public void NotForThePage() => throw new InvalidOperationException();
        }

        private static IBrowserController CreateController(bool enableContextMenu = false)
        {
            // A new root for each controller keeps the tests from sharing browser files.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var host = new ChromiumFxBrowserHost(new ChromiumFxPaths(root, root, true));
            host.Init(new ChromiumFxBrowserHost.InitOptions { EnableContextMenu = enableContextMenu, BrowserSubProcessFile = "sub.exe" });
            return host.CreateBrowserControl();
        }

        private static CfrV8Value Emit(IBrowserController controller, params CfrV8Value[] args)
        {
            var page = ((ChromiumWebBrowser)controller.Browser).GlobalObject.Objects["_pluginInteractor"];
            return page.Functions["emitAction"].Invoke(args);
        }

        [Fact]
        public void SyncClientMethod_GetsTheRawArgsAndReturnsItsResult()
        {
            var controller = CreateController();
            controller.RegisterInteraction(new PageExports());

            Assert.Equal(true, Emit(controller, "IsReady", "{\"x\":1}").Value);
            // With no argument the raw args differ from the expected text, so the result is false.
            Assert.Equal(false, Emit(controller, "IsReady").Value);
            Assert.Null(Emit(controller, "NotForThePage"));
            Assert.Equal("no line", Assert.ThrowsAny<Exception>(() => Emit(controller, "IsBroken")).Message);
        }

        [Fact]
        public void AsyncClientMethod_PostsItsResultOrErrorUnderTheCallbackId()
        {
            var controller = CreateController();
            var exports = new PageExports();
            controller.RegisterInteraction(exports);

            Emit(controller, "Lookup", "{\"callbackId\":\"cb1\",\"name\":\"Ann\"}");
            Emit(controller, "Fail", "{\"callbackId\":\"cb2\"}");

            // Both results are posted by the time each Emit returns, with Lookup first.
            Assert.Equal(2, exports.Posted.Count);
            // StartsWith is used because more JSON may follow the fields checked here.
            Assert.StartsWith("cb1 {\"cmdMethodName\":\"Lookup\",\"isQueryCompleted\":true,\"retVal\":\"found Ann\"", exports.Posted[0]);
            Assert.StartsWith("cb2 {\"cmdMethodName\":\"Fail\",\"isQueryCompleted\":false,\"retVal\":null,\"errMsg\":\"no line\"", exports.Posted[1]);
        }

        [Fact]
        public void PageFunctionsPassedWithAPayload_ReachThePageWhenCalled()
        {
            var controller = CreateController();
            controller.RegisterInteraction(new PageExports());
            var received = new List<string>();
            var callback = CfrV8Value.CreateFunction(args =>
            {
                received.Add(args[0].StringValue);
                return null;
            });

            Emit(controller, "Subscribe", "{\"name\":\"x\"}", callback);

            Assert.Equal(new[] { "{\"state\":\"on\"}" }, received);
        }

        [Fact]
        public void LoadUrl_EndsForAnExistingFileAndFailsForAMissingOne()
        {
            var controller = CreateController();
            var events = new List<string>();
            controller.Events.BrowserLoadingStarted += (s, e) => events.Add("start " + e.Url);
            controller.Events.BrowserLoadingEnd += (s, e) => events.Add("end " + e.HttpStatusCode);
            controller.Events.BrowserLoadingError += (s, e) => events.Add("error " + e.FailedUrl);
            var page = Path.GetTempFileName();
            // The host must not add this switch to the Chromium command line.
            Assert.DoesNotContain("allow-universal-access-from-files", ChromiumWebBrowser.CommandLine.Switches.Keys);

            // The query string stays in the reported start URL; the existing file ends with status
            // 200, and the missing one reports start and then error with no end.
            controller.LoadUrl(page + "?brandId=rc");
            controller.LoadUrl(page + ".missing");

            Assert.Equal(new[] { $"start {page}?brandId=rc", "end 200", $"start {page}.missing", $"error {page}.missing" }, events);
        }

        [Fact]
        public void ContextMenu_ShowsTheAddedItemsAndReloadRaisesBrowserReloaded()
        {
            var controller = CreateController(enableContextMenu: true);
            var core = (ChromiumWebBrowser)controller.Browser;
            // The handler replaces the menu additions with Reload, a separator and Inspect.
            controller.Events.BeforeBrowserContextMenuAdded += (s, e) => e.Menus = new[]
            {
                new ContextMenuItem(CommandIds.ContextCommand_Reload, "Reload"),
                new ContextMenuItem(true),
                new ContextMenuItem(CommandIds.ContextCommand_Inspect, "Inspect"),
            };
            BrowserReloadedEventArgs reloaded = null;
            controller.Events.BrowserReloaded += (s, e) => reloaded = e;
            var menu = new CfxOnBeforeContextMenuEventArgs();
            // The expected list shows the Back and Forward items removed, Copy kept, and a
            // separator put ahead of the added items.
            menu.Model.AddItem(100, "Back");
            menu.Model.AddItem(101, "Forward");
            menu.Model.AddItem(200, "Copy");
            var page = Path.GetTempFileName();
            controller.LoadUrl(page);

            core.ContextMenuHandler.RaiseBeforeContextMenu(core, menu);
            // Running the Reload command is expected to raise BrowserReloaded with the loaded page
            // as the target URL.
            core.ContextMenuHandler.RaiseContextMenuCommand(core, new CfxOnContextMenuCommandEventArgs { Browser = core.Browser, CommandId = CommandIds.ContextCommand_Reload });

            Assert.Equal(new[] { "Copy", "", "Reload", "", "Inspect" }, menu.Model.Items.Select(x => x.Value));
            Assert.Equal(page, reloaded.TargetUrl);
        }
    }
}
