/*
 * Starts a Windows Forms browser subprocess. Main sets up logging from the settings' logs folder
 * and logs the process bitness and arguments. It then starts a monitor on another process and runs
 * the ChromiumFx browser host. The monitor's OnDown handler ends this process, and the
 * ApplicationExit handler disposes the monitor.
 */
using actions;
using GalsaRio.BrowserHost.ChromiumFx;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.Processors;
using GalsaRio.Settings;
using System;
using System.Windows.Forms;

namespace GalsaRio.BrowserSubProcess
{
    static class Program
    {
        private static ProcessMonitor _monitor = null;

        [STAThread]
        static void Main(params string[] args)
        {
            var settings = new SettingHub();

            Logger.Init(new Logger.Options { LogsTag = "[browser]", LogsPath = settings.Paths.GetLogsFolder() });
            Application.EnableVisualStyles();

            // The handler disposes whatever _monitor holds; the null-conditional covers the case
            // where no process id was found.
            Application.ApplicationExit += Application_ApplicationExit;

            Logger.Instance.Info("process bitness", Environment.Is64BitProcess.ToBitness().ToString());
            Logger.Instance.Info("process args", "[" + string.Join(" ", args) + "]");

            _monitor = SetupParentProcessMonitor();
            
            try
            {
                // An exception thrown by ExecuteProcess is only logged, after which Main returns.
                new ChromiumFxBrowserHost(new ChromiumFxPaths(settings.Paths.AppRootPath(), settings.Paths.AppDataRootPath(), Environment.Is64BitProcess)).ExecuteProcess();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("ExecuteProcess", ex);
            }
        }

        private static ProcessMonitor SetupParentProcessMonitor(int? parentProcessId = null)
        {
            int? pid = null;
            try
            {
                // The id comes from the argument first, then the current parent process, then a
                // process found by the Outlook executable name; an exception in any lookup leaves
                // pid null.
                pid = parentProcessId
                    ?? ProcessMonitor.GetCurrentParentProcess()?.Id
                    ?? ProcessMonitor.GetProcessByName(Constants.OutlookExecutableName)?.Id;
            }
            catch(Exception ex)
            {
                Logger.Instance.Error("SetupParentProcessMonitor", ex);
            }

            // With no id, no monitor is started and _monitor stays null.
            if (!pid.HasValue)
                return null;

            var monitor = new ProcessMonitor(pid.Value);

            monitor.OnDown += (s, e) => { 
                Logger.Instance.Info($"{nameof(monitor.OnDown)} [{e.Trigger}] is triggered");
                Application.Exit();
                // Environment.Exit(0) then ends the whole process with exit code 0.
                Environment.Exit(0);
            };

            monitor.Start();

            return monitor;
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            _monitor?.Dispose();
        }
    }
}
