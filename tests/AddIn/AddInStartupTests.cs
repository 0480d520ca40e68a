using System;
using System.Linq;
using System.Xml.Linq;
using GalsaRio.Settings;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Xunit;

namespace GalsaRio.Tests.AddIn
{
    /// <summary>
    /// Joins the collection defined beside AddInFixture, so these tests share its instance and run
    /// one at a time.
    /// </summary>
    [Collection("add-in")]
    public class AddInStartupTests
    {
        private readonly AddInFixture _addIn;

        public AddInStartupTests(AddInFixture addIn)
        {
            _addIn = addIn;
        }

        [Fact]
        public void StartUp_RunsEveryStep()
        {
            Assert.True(_addIn.Pane.IsTaskPaneInitialized);
            Assert.True(_addIn.Pane.IsBrowserLoaded);
            // The browser's URL must begin with the app root's main view path plus ?brandId=rc.
            Assert.StartsWith(System.IO.Path.Combine(_addIn.Settings.Paths.AppRootPath(), "resources\\views\\main\\index.html?brandId=rc"), _addIn.Browser.Browser.MainFrame.Url);
            // The helper programs are found by command line through IsRunning, retried until
            // WaitFor gives up.
            Assert.True(UiPump.WaitFor(() => AddInFixture.IsRunning(actions.Constants.GetNotificationExecutableNameByPriorAssemblyName("PelleLin"))));
            Assert.True(UiPump.WaitFor(() => AddInFixture.IsRunning(actions.Constants.IMHostExecutableName)));
            Assert.NotNull(_addIn.Context.PluginCommunicationMessenger);
            Assert.NotNull(_addIn.Pane.UpdateController);
        }

        [Fact]
        public void GetCustomUI_GivesEachRibbonsXml()
        {
            foreach (var ribbonId in OutlookHost.Program.RibbonIds)
            {
                // Each ribbon id must give parseable XML whose root is customUI with onLoad set to
                // Ribbon_Load.
                var xml = XDocument.Parse(_addIn.Ribbon.GetCustomUI(ribbonId));
                Assert.Equal("customUI", xml.Root.Name.LocalName);
                Assert.Equal("Ribbon_Load", (string)xml.Root.Attribute("onLoad"));
            }

            Assert.Contains("ScheduleMeeting", _addIn.Ribbon.GetCustomUI("Microsoft.Outlook.Appointment"));
            // An unknown ribbon id gives null rather than XML.
            Assert.Null(_addIn.Ribbon.GetCustomUI("Microsoft.Outlook.Unknown"));
        }

        [Fact]
        public void LogoButton_ShowsThePane()
        {
            // The pane is hidden first so the click has a change to report, whatever earlier tests
            // left.
            _addIn.Ui(() => _addIn.Pane.HidePane());
            // Recorded so that Received ignores scripts from earlier tests and from the hide.
            var scripts = _addIn.ScriptCount;

            _addIn.Ui(() => _addIn.Ribbon.LogoButton_OnClick(new RibbonControlClass("logo", null)));

            Assert.True(_addIn.Pane.TaskPane.Visible);
            Assert.Equal("{\"isVisible\":true}", _addIn.Received("notifyCTIPanelVisibleChanged", scripts));
            Assert.NotNull(_addIn.Received("expandApp", scripts));
        }

        [Fact]
        public void SelectionsClickToDial_ReachesThePage()
        {
            // The selection ends with a carriage return and a bell character. The expected
            // selectedText shows both are dropped before the page gets the number.
            var editor = new DocumentClass { Text = "+1 555 0100\r\a", StartIsActive = true };
            _addIn.Outlook.Explorer.SelectedItems.Add(new MailItemClass(_addIn.Outlook) { WordEditor = editor });
            var scripts = _addIn.ScriptCount;

            _addIn.Ui(() => _addIn.Ribbon.C2DMenu_OnClick(new RibbonControlClass("ctxMenuButton_ClickToDial", "ClickToDial")));

            Assert.Equal("{\"selectedText\":\"+1 555 0100\"}", _addIn.Received("callIconToCall", scripts));
            // Empties the shared selection so later tests see none.
            _addIn.Outlook.Explorer.SelectedItems.Clear();
        }
    }
}
