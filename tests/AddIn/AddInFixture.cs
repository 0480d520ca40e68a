using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Chromium.Remote;
using Chromium.WebBrowser;
using GalsaRio.Infrastructure;
using GalsaRio.Interactions;
using GalsaRio.Panes;
using GalsaRio.RibbonExtensions;
using GalsaRio.Settings;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace GalsaRio.Tests.AddIn
{
    /// <summary>
    /// By xUnit's collection fixture rule, every test class marked [Collection("add-in")] gets this
    /// one AddInFixture instance. It is created before the first such test and disposed after the
    /// last, and tests in one collection never run in parallel.
    /// </summary>
    [Xunit.CollectionDefinition("add-in")]
    public class AddInCollection : Xunit.ICollectionFixture<AddInFixture>
    {
    }

    /// <summary>
    /// The add-in as the example host starts it: on a UI thread of its own with a message loop,
    /// with short start-up delays and a latest.json on this machine as the update server.
    /// </summary>
    public class AddInFixture : IDisposable
    {
        /// <summary>
        /// Path of the custom settings file written in the constructor and deleted again in
        /// Dispose.
        /// </summary>
        private readonly string _appJson;
        /// <summary>
        /// Assigned on the UI thread before loaded is set, so it exists once the constructor
        /// returns. Ui, UiBegin and Dispose all marshal through it.
        /// </summary>
        private Form _host;

        public AddInFixture()
        {
            Settings = new SettingHub();
            // A GUID-named folder keeps each fixture's update server apart from other runs.
            UpdateServer = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(UpdateServer, "latest.json"), "{ \"version\": \"99.1\", \"path\": \"setup.msi\", \"sha256\": \"00\", \"fileSize\": 1, \"releaseNotesMarkdown\": \"* new\" }");
            _appJson = Settings.Paths.GetCustomSettingsFilePath();
            File.WriteAllText(_appJson, "{ \"initializeDelay\": 50, \"updateURL\": \"" + new Uri(UpdateServer).AbsoluteUri + "\" }");

            Outlook = OutlookHost.Program.CreateOutlook();
            RibbonUI = new RibbonUIClass();
            // The constructor blocks on this event until LoadAddIn has returned on the UI thread,
            // so AddIn is set before the reflection below reads it.
            var loaded = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                _host = new Form { Text = "Outlook (stand-in)" };
                AddIn = OutlookHost.Program.LoadAddIn(Outlook, RibbonUI);
                loaded.Set();
                // Application.Run blocks this thread until _host closes, which happens in Dispose.
                System.Windows.Forms.Application.Run(_host);
            });
            // Windows Forms and COM-style objects need a single-threaded apartment. A background
            // thread also cannot keep the test process alive.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            loaded.WaitOne();

            // The private _contextManager field is read by name through reflection, so renaming
            // that field breaks this only at run time.
            Context = (ContextManager)typeof(ThisAddIn).GetField("_contextManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AddIn);
            Ribbon = (OutlookRibbonExtensibilityObject)AddIn.GetRibbonExtensibility();
            // Waits up to 30000 ms for start-up to finish: the contact card manager set and the
            // pane's browser loaded.
            UiPump.WaitFor(() => Context.ContactCardInteractionManager != null && Pane?.IsBrowserLoaded == true, 30000);
        }

        public SettingHub Settings { get; }
        public string UpdateServer { get; }
        public ApplicationClass Outlook { get; }
        public RibbonUIClass RibbonUI { get; }
        public ThisAddIn AddIn { get; private set; }
        public ContextManager Context { get; }
        public OutlookRibbonExtensibilityObject Ribbon { get; }
        /// <summary>
        /// Read from Context on every access, so it follows whatever pane the context holds at the
        /// time.
        /// </summary>
        public MainPaneControl Pane => Context.MainPaneControl;
        public ChromiumWebBrowser Browser => (ChromiumWebBrowser)Pane.BrowserController.Browser;

        /// <summary>
        /// Runs on the add-in's UI thread, as Office's callbacks do.
        /// </summary>
        public void Ui(Action action) => _host.Invoke(action);

        /// <summary>
        /// Unlike Ui, this returns at once. The test thread can then go on, for instance to answer
        /// a modal box that the action opens.
        /// </summary>
        public void UiBegin(Action action) => _host.BeginInvoke(action);

        /// <summary>
        /// What the page's _pluginInteractor.emitAction(method, json) does.
        /// </summary>
        public CfrV8Value Emit(string method, string json = null, params CfrV8Value[] functions)
        {
            // Arguments are the method name, then the JSON string or a V8 null, then any
            // functions. For example, Emit("x") passes ["x", null].
            var args = new[] { CfrV8Value.CreateString(method), json == null ? CfrV8Value.CreateNull() : CfrV8Value.CreateString(json) }.Concat(functions).ToArray();
            return Browser.GlobalObject.Objects["_pluginInteractor"].Functions["emitAction"].Invoke(args);
        }

        public int ScriptCount
        {
            // Takes the same lock as Received, so the count and the scan see one consistent list.
            get { lock (Browser.ExecutedScripts) return Browser.ExecutedScripts.Count; }
        }

        /// <summary>
        /// Waits for the page to receive the action after the first skipped scripts, and gives its
        /// arguments.
        /// </summary>
        public string Received(string action, int skip = 0, int timeoutMs = 15000)
        {
            // Pass the ScriptCount recorded before an action as skip, so only scripts run after it
            // are searched. The first script containing emitAction('action' wins, and the regex
            // takes what lies between "var argsFromOutlook = " and ";". For example, `var
            // argsFromOutlook = {"isVisible":true};` gives {"isVisible":true}. A matching script
            // without that assignment gives "" rather than null, which also ends the wait. The
            // result stays null on timeout.
            string args = null;
            UiPump.WaitFor(() =>
            {
                lock (Browser.ExecutedScripts)
                {
                    var script = Browser.ExecutedScripts.Skip(skip).FirstOrDefault(x => x.Contains($"emitAction('{action}'"));
                    args = script == null ? null : Regex.Match(script, @"var argsFromOutlook = (.*);").Groups[1].Value;
                }

                return args != null;
            }, timeoutMs);
            return args;
        }

        /// <summary>
        /// Under Mono every managed program's process is named after the runtime, so a helper
        /// program is found by its command line.
        /// </summary>
        public static bool IsRunning(string executableName)
        {
            // Scans every entry under /proc. Entries without a readable cmdline throw an
            // IOException and count as not running. The match is a substring test, so a longer
            // command line containing the name also matches.
            return Directory.GetDirectories("/proc").Any(x =>
            {
                try
                {
                    return File.ReadAllText(Path.Combine(x, "cmdline")).Contains(executableName);
                }
                catch (IOException)
                {
                    return false;
                }
            });
        }

        public T OpenForm<T>(Func<T, bool> match = null) where T : Form
        {
            T form = null;
            // With no match function, the first open form of type T is taken. The result is null
            // if none appears before WaitFor gives up.
            UiPump.WaitFor(() => (form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(x => match == null || match(x))) != null);
            return form;
        }

        /// <summary>
        /// Answers the message box the add-in shows.
        /// </summary>
        public string AnswerMessageBox(DialogResult answer)
        {
            // The box is found by its type name only.
            var box = OpenForm<Form>(x => x.GetType().Name == "MessageBoxForm");
            var text = box?.Text;
            // Setting DialogResult on a modal form closes it, and ShowDialog then returns that
            // value. The change is made on the box's own thread, and the caption read beforehand
            // is returned.
            box?.Invoke((Action)(() => box.DialogResult = answer));
            return text;
        }

        public void Dispose()
        {
            // The managers are shut down first. Closing _host on its own thread then ends
            // Application.Run, and the settings file is removed last.
            Context.ContactCardInteractionManager?.Shutdown();
            Context.NotificationManager?.Dispose();
            Context.PluginCommunicationMessenger?.Dispose();
            _host.Invoke((Action)(() => _host.Close()));
            File.Delete(_appJson);
        }
    }
}
