/*
 * Watches another process by id and raises OnDown when it ends. Start launches two background
 * tasks. One polls every MonitorInterval milliseconds. The other waits on the named mutex the
 * watched process holds after CreateParentMutex, wakes when that mutex is released or abandoned,
 * and confirms the exit by polling for up to two seconds. Each task raises OnDown at most once,
 * tagged with its trigger, so a handler can see two events for one exit; Dispose cancels the token
 * both tasks check.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GalsaRio.Infrastructure.Processors
{
    public class OnDownEventArgs : EventArgs
    {
        public OnDownEventArgs(OnDownTrigger trigger)
        {
            Trigger = trigger;
        }

        public OnDownTrigger Trigger { get; private set; }
    }

    public class ProcessMonitor : IDisposable
    {
        private readonly CancellationTokenSource _cts;

        /// <summary>
        /// Returns the first process in the current session with that executable name, or null.
        /// </summary>
        public static Process GetProcessByName(string processName)
        {
            return ProcessExtensions.GetProcesses(processName).FirstOrDefault();
        }

        public static Process GetCurrentParentProcess()
        {
            return Process.GetCurrentProcess().Parent();
        }

        public ProcessMonitor(int processId)
        {
            ProcessId = processId;
            _cts = new CancellationTokenSource();
        }

        public event EventHandler<OnDownEventArgs> OnDown;

        public int ProcessId { get; private set; }

        /// <summary>
        /// Milliseconds between polls in the loop task; the value is read again on each iteration.
        /// </summary>
        public int MonitorInterval { get; set; } = 5000;

        public void Start()
        {
            StartLoop();
            StartMutex();
        }

        void StartLoop()
        {
            #pragma warning disable 4014 // Don't wait for mutex or loop
            // The token only stops the task from starting. Once the task runs, the loop itself
            // checks for cancellation before each poll.
            Task.Run(() =>
            {
                while (true)
                {
                    if (_cts.IsCancellationRequested)
                    {
                        break;
                    }

                    if (ProcessExtensions.GetAliveProcessById(ProcessId) == null)
                    {
                        try
                        {
                            // OnDown runs on a thread-pool thread. Exceptions from handlers are
                            // swallowed, so the task ends quietly.
                            OnDown?.Invoke(this, new OnDownEventArgs(OnDownTrigger.Loop));
                        }
                        catch
                        { }

                        break;
                    }

                    Thread.Sleep(MonitorInterval);
                }
            }, _cts.Token);
            #pragma warning restore 4014
        }

        void StartMutex()
        {
            #pragma warning disable 4014 // Don't wait for mutex or loop
            Task.Run(() =>
            {
                // Null when no mutex exists under the watched process's name, for example when
                // CreateParentMutex was not called with its id. In that case only the polling loop
                // watches the process.
                using (var mutex = MutexExtensions.TryOpenExisting(FormatMutexId(ProcessId)))
                {
                    if (mutex == null)
                    {
                        return;
                    }

                    // After the mutex is created, should wait the lock at beginning to ensure that the 
                    // mutex is released
                    var waitSuccess = mutex.WaitOneEx(-1);
                    if (!waitSuccess)
                    {
                        return;
                    }

                    // The lock serves only as a signal, so it is released at once; other waiters
                    // on the same name can then wake too.
                    mutex.ReleaseMutex();

                    // CurrentDomain maybe invoked at release time
                    if (_cts.IsCancellationRequested)
                    {
                        return;
                    }

                    // Double check
                    Process aliveProcess = null;
                    // The confirmation window works like this: restMs starts at 2000 and drops by
                    // 250 before each check. That allows at most eight checks (restMs 1750 down to
                    // 0), about 250 ms apart, and the first check that finds no process ends the
                    // loop.
                    int restMs = 2000; // Total rest time
                    int restIntervalMs = 250; // Every rest time
                    while (true)
                    {
                        restMs -= restIntervalMs;
                        if (restMs < 0)
                        {
                            break;
                        }

                        aliveProcess = ProcessExtensions.GetAliveProcessById(ProcessId);
                        if (aliveProcess == null)
                        {
                            break;
                        }

                        Thread.Sleep(restIntervalMs);
                    }

                    // aliveProcess holds the result of the last check. If the process was alive at
                    // all eight checks, no event is raised.
                    if (aliveProcess == null)
                    {
                        try
                        {
                            OnDown?.Invoke(this, new OnDownEventArgs(OnDownTrigger.Mutex));
                            return;
                        }
                        catch
                        {
                            return;
                        }
                    }
                }
            }, _cts.Token);
            #pragma warning restore 4014
        }

        /// <summary>
        /// For example, id 1234 gives "ProcessMonitor-ProcessId-1234". The watched process and the
        /// monitor both build the name from the watched process id.
        /// </summary>
        public static string FormatMutexId(int processId)
        {
            return $"{nameof(ProcessMonitor)}-{nameof(ProcessId)}-{processId}";
        }

        /// <summary>
        /// Called in the process to be watched, with its own id. Only the process that created the
        /// mutex tries to take it, waiting up to 2 s. gotTheLock is false when the mutex already
        /// existed, could not be created, or the wait timed out. Releasing the mutex, or the owning
        /// thread ending, wakes the monitors.
        /// </summary>
        public static Mutex CreateParentMutex(int parentProcessId, out bool gotTheLock)
        {
            bool createdNew;
            var mutex = MutexExtensions.TryCreateGlobal(FormatMutexId(parentProcessId), out createdNew);
            if (createdNew && mutex != null)
            {
                gotTheLock = mutex.WaitOneEx(2000);
            }
            else
            {
                gotTheLock = false;
            }

            return mutex;
        }

        /// <summary>
        /// Cancels before disposing so the running tasks see the request.
        /// </summary>
        public void Dispose()
        {
            _cts.Cancel();
            _cts.Dispose();
        }
    }
}
