/*
 * Starts, stops and kills instances of one executable. Start refuses when a matching process
 * already runs; otherwise it launches one through ProcessorStarter and keeps only its id. Shutdown
 * kills by that id, while KillAll kills every match and then clears the id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace GalsaRio.Infrastructure.Processors
{
    public class Processor : IProcessor
    {
        public Processor(string executablePath, bool withUI)
        {
            if (string.IsNullOrWhiteSpace(executablePath))
            {
                throw new ArgumentNullException(nameof(executablePath));
            }

            ExecutablePath = executablePath;
            WithUI = withUI;
        }

        #region Implements IProcessor

        public string ExecutablePath { get; protected set; }

        public bool WithUI { get; private set; }

        public int? ProcessId { get; protected set; }

        public virtual StartStatus Start(IEnumerable<string> args = null)
        {
            // Any matching process blocks a new start, even one this instance never launched.
            var existingProcesses = ProcessExtensions.GetProcesses(ExecutablePath, true);
            if (existingProcesses != null && existingProcesses.Count() > 0)
            {
                return StartStatus.DetectedRunning;
            }

            var currentProcessId = Process.GetCurrentProcess().Id;
            var arguments = new List<string>(args ?? Enumerable.Empty<string>());
            // The parent id always comes first, e.g. --parentProcessId=1234 followed by the
            // caller's arguments.
            arguments.Insert(0, $"--parentProcessId={currentProcessId}");

            // The Process object is disposed right after starting; the child keeps running and
            // only ProcessId is retained.
            using (var process = ProcessorStarter.Create(ExecutablePath, arguments, WithUI))
            {
                // Exceptions from Start are not caught here and leave this method.
                var started = process.Start();
                if (!started)
                {
                    return StartStatus.Unknown;
                }

                ProcessId = process.Id;
            }

            return StartStatus.NewProcessStarted;
        }

        public virtual bool Shutdown()
        {
            if (ProcessId != null)
            {
                // Returns true only when the process was found and killed; any failure is
                // swallowed, returning false with ProcessId unchanged.
                try
                {
                    using (var process = ProcessExtensions.GetProcessById(ProcessId.Value))
                    {
                        if (process != null)
                        {
                            process.Kill();
                            process.WaitForExit();
                            ProcessId = null;

                            return true;
                        }
                    }
                }
                catch
                {
                    // Do nothing
                }
            }

            return false;
        }

        public virtual int KillAll()
        {
            int killCount = 0;
            var processes = ProcessExtensions.GetProcesses(ExecutablePath, true);
            foreach (var process in processes)
            {
                try
                {
                    process.Kill();
                    process.WaitForExit();
                    killCount++;
                }
                catch
                {
                    // Do nothing
                }

                process.Dispose();
            }

            // Clears ProcessId once any process was killed, whether or not it was the tracked one.
            if (killCount > 0 && ProcessId != null)
            {
                ProcessId = null;
            }

            return killCount;
        }

        public virtual void Monitor() => throw new NotImplementedException();

        #endregion
    }
}
