/*
 * Keeps the IM host process running. Monitor finds the host's process and watches it with a
 * ProcessMonitor. When the process goes down, the handler clears the id, starts the host again and
 * calls Monitor to watch the new process. Only one watcher is kept, and both Monitor and Shutdown
 * dispose it. Failures are logged, not thrown.
 */
using System.IO;
using System.Linq;
using actions;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.Processors;

namespace GalsaRio.IM
{
    /// <summary>
    /// Starts the contact-card IM host from the app root, and starts it again when it ends.
    /// </summary>
    public class IMProcessor : Processor
    {
        private ProcessMonitor _monitor;

        public static IMProcessor Create(string appRoot)
        {
            return new IMProcessor(Path.Combine(appRoot, Constants.IMHostExecutableName));
        }

        public IMProcessor(string executablePath)
            : base(executablePath, false)
        {
        }

        public override void Monitor()
        {
            try
            {
                // Falls back to the first running process with this executable path; if none is
                // found, nothing is watched.
                var processId = ProcessId ?? ProcessExtensions.GetProcesses(ExecutablePath).FirstOrDefault()?.Id;
                // The old watcher is disposed before it is replaced, so repeated calls never leave
                // several watchers restarting the host.
                _monitor?.Dispose();
                _monitor = null;
                if (processId == null)
                {
                    return;
                }

                _monitor = new ProcessMonitor(processId.Value);
                _monitor.OnDown += (s, e) =>
                {
                    Logger.Instance.Info("IM host is down", e.Trigger.ToString());
                    // The dead process's id is cleared so that Monitor does not watch it again.
                    ProcessId = null;
                    Start();
                    Monitor();
                };
                _monitor.Start();
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(nameof(Monitor), ex);
            }
        }

        public override bool Shutdown()
        {
            // Watching stops before the base shutdown, so the host ending here does not trigger a
            // restart.
            _monitor?.Dispose();
            _monitor = null;
            return base.Shutdown();
        }
    }
}
