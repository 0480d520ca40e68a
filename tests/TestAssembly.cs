using System.Runtime.CompilerServices;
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
        [ModuleInitializer]
        internal static void Initialize()
        {
            Logger.Init(new Logger.Options { LogsTag = "[tests]", LogsPath = new SettingHub().Paths.GetLogsFolder() });
        }
    }
}
