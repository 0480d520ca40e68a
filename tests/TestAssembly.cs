using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using GalsaRio.Infrastructure;
using GalsaRio.Settings;
using Xunit;

// The add-in, its helper programs, the brand's IPC channels, app.json and the registry are shared
// by the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace GalsaRio.Tests
{
    internal static class TestAssembly
    {
        /// <summary>
        /// The logger is set up as the programs set it up, before any test uses it, so that it
        /// writes where Logger.DefaultLogsPath says.
        /// </summary>
        /// <summary>
        /// Under Mono the posts of every thread's Windows Forms context go to the thread that made
        /// the first one, so that is a thread whose message loop runs as long as the tests do, as a
        /// program's UI thread does.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            Logger.Init(new Logger.Options { LogsTag = "[tests]", LogsPath = new SettingHub().Paths.GetLogsFolder() });
            var ready = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                ready.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne();
        }
    }
}
