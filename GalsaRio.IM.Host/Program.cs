using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using actions;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.Processors;

namespace GalsaRio.IM.Host
{
    // For testing in EXE : --parentProcessId 123
    // For manual debugging : --manual 1
    class Program
    {
        private static Mutex _mutex;
        private static ProcessMonitor _monitor;

        static void Main(string[] args)
        {
            Logger.Init(new Logger.Options()
            {
                LogsTag = "[officeim]",
                LogsPath = DefaultLogsPath(),
                StartLine = true
            });

            var singleInstance = RequestSingleInstanceLock();
            if (!singleInstance)
            {
                Logger.Instance.Info("[Not got instance lock] Quit since IM host is detected already running.");
                return;
            }

            // Registered only after the lock is won, so an instance that quits early never
            // disposes a mutex it does not own.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => TryDispose();
            var cmdArgs = args.ParseArguments();
            // Any value other than "1", or a missing flag, selects the monitored mode.
            var manual = cmdArgs["--manual"] == "1";
            var parentProcessId = cmdArgs["--parentProcessId"].ToInteger();

            if (manual)
            {
                ManualRun();
            }
            else
            {
                _monitor = SetupParentProcessMonitor(parentProcessId);
                OutlookRun();
            }
        }

        private static void TryDispose()
        {
            try
            {
                _mutex?.Dispose();
                _monitor?.Dispose();
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        private static bool RequestSingleInstanceLock()
        {
            // The name comes from the class's full name passed through CurrentUserOnly, so each
            // user gets their own lock and one user's host never blocks another's.
            var mutexName = MutexExtensions.CurrentUserOnly(typeof (Program).FullName);
            // A lock that already exists means another host owns it; quit before trying to create
            // or wait on it.
            using (var existing = MutexExtensions.TryOpenExisting(mutexName))
            {
                if (existing != null)
                {
                    return false;
                }
            }
            _mutex = MutexExtensions.TryCreateGlobal(mutexName);
            // Waits up to 2000 ms for ownership; a false result is treated the same as finding a
            // running instance.
            return _mutex.WaitOneEx(2000);
        }

        private static string DefaultLogsPath()
        {
            var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Path.Combine(localAppData, Constants.RCOfficeIMAppId, "logs");
        }

        /// <summary>
        /// Sets watch dog on parent process, when parent process quits, this process will terminate also.
        /// </summary>
        /// <param name="parentProcessId"></param>
        private static ProcessMonitor SetupParentProcessMonitor(int? parentProcessId)
        {
            int? pid = null;
            try
            {
                // An explicit --parentProcessId wins, then the real parent process, then any
                // OUTLOOK.exe; if all of these give null, no monitor is set up and the host runs
                // unwatched.
                pid = parentProcessId ??
                      ProcessMonitor.GetCurrentParentProcess()?.Id ??
                      ProcessMonitor.GetProcessByName(Constants.OutlookExecutableName)?.Id;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(nameof(SetupParentProcessMonitor), ex);
            }

            if (pid == null)
                return null;

            var monitor = new ProcessMonitor(pid.Value);
            monitor.OnDown += (s, e) =>
            {
                Logger.Instance.Info($"{nameof(monitor.OnDown)} [{e.Trigger}] is triggered");
                // Try to get AppDomain.ProcessExit triggered, in case watching MVP process name is OUTLOOK.exe
                IMProviderStatus.RCIMNotStarted();
                Environment.Exit(0);
            };
            monitor.Start();
            return monitor;
        }

        private static void OutlookRun()
        {
            var pid = Process.GetCurrentProcess().Id;
            Logger.Instance.Info("Starts to run", $"process id: {pid}");
            try
            {
                // Only update status after progID registered
                ExeCOMServer.Instance.ComRegistryReady += (s, e) =>
                {
                    IMProviderStatus.RCIMUpRunning(pid);
                    Logger.Instance.Info("Running", "...");
                };
                ExeCOMServer.Instance.Run();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("COM server error", ex);
            }
            // Reached whether Run returns normally or throws, so the provider is always reported
            // down before the process stops.
            IMProviderStatus.RCIMNotStarted();
            Logger.Instance.Info("Stopped");
            TryDispose();
        }


        /// <summary>
        /// For manual test CLI :
        ///   Command line to run COM server without running MVP (Mockup Vita Platform).
        ///   Then you can do some APIs test.
        /// </summary>
        /// <returns></returns>
        private static void ManualRun()
        {
            var pid = Process.GetCurrentProcess().Id;
            // The server runs on a pool thread so the console loop can keep reading commands.
            Task.Run(() => ExeCOMServer.Instance.Run());

            // Read standard input, then do operations
            string cmd = string.Empty;
            while (cmd != "exit")
            {
                // ReadLine returns null at end of input, which ends the loop as "exit" does.
                cmd = Console.ReadLine() ?? "exit";
                if (cmd == "up")
                {
                    IMProviderStatus.RCIMUpRunning(pid);
                }
                else if (cmd == "down")
                {
                    IMProviderStatus.RCIMNotStarted();
                    ExeCOMServer.Instance.Unlock(); // Run with parameter [keepstalive], so have to do Unlock()
                    ExeCOMServer.Instance.Stop();
                }
            }
            IMProviderStatus.RCIMNotStarted();
        }
    }
}
