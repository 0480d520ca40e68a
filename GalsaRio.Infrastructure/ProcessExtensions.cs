/*
 * Finds, inspects and ends local processes. By default, processes found by executable name are
 * narrowed to those in the current session that are still running. Lookups by id return null
 * instead of throwing. Kill ends a set of processes and reports each outcome as a ProcessState,
 * and Parent and Children query WMI's Win32_Process class to walk the process tree. The current
 * process's session id is read once, when the class is first used, and backs both the session
 * filter and MutexExtensions.CurrentUserOnly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;

namespace GalsaRio.Infrastructure
{
    /// <summary>
    /// One result from Kill: the process's identity, plus the exception raised while ending it, or
    /// null when it ended.
    /// </summary>
    public class ProcessState
    {
        public int ProcessId { get; set; }

        public int SessionId { get; set; }

        public string ExecutableFile { get; set; }

        public Exception CloseException { get; set; }
    }

    public static class ProcessExtensions
    {
        static ProcessExtensions()
        {
            CurrentSessionID = Process.GetCurrentProcess().SessionId;
        }

        public static int CurrentSessionID { get; private set; }

        public static bool IsCurrentUserOwned(this Process process)
        {
            // These defaults decide how read failures count: an unreadable session id (-1) never
            // matches, while an unreadable exit state counts as still running.
            var sessionId = -1;
            var hasExited = false;
            
            try
            {
                sessionId = process.SessionId;
            }
            catch
            { }

            try
            {
                hasExited = process.HasExited;
            }
            catch
            { }

            return sessionId == CurrentSessionID && !hasExited;
        }

        public static IEnumerable<Process> GetProcesses(string executableName, bool onlyCurrentUser = true)
        {
            // Process names have no extension, so "app.exe" is looked up as "app".
            var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(executableName)).ToList();

            if (onlyCurrentUser)
            {
                processes = processes.Where(x => x.IsCurrentUserOwned()).ToList();
            }

            return processes.ToList();
        }

        public static Process GetProcessById(int processId)
        {
            Process process = null;

            try
            {
                // Throws for an id with no running process; that and any other error give null.
                process = Process.GetProcessById(processId);
            }
            catch
            { }

            return process;
        }

        public static Process GetAliveProcessById(int processId)
        {
            Process process = GetProcessById(processId);

            try
            {
                // HasExited can throw, for example for a process this account cannot access. The
                // process is then returned as found.
                if (process != null && process.HasExited)
                {
                    process = null;
                }
            }
            catch
            { }

            return process;
        }

        public static IEnumerable<ProcessState> Kill(this IEnumerable<Process> processes)
        {
            if (processes == null)
            {
                throw new ArgumentNullException(nameof(processes));
            }

            var processStateList = new List<ProcessState>();
            foreach (var process in processes)
            {
                // These properties are read outside the try. An error reading them, such as
                // MainModule for an inaccessible process, ends Kill with that exception and no
                // result list.
                var processState = new ProcessState
                {
                    SessionId = process.SessionId,
                    ProcessId = process.Id,
                    ExecutableFile = process.MainModule.FileName,
                    CloseException = null,
                };

                // Kill
                try
                {
                    process.Kill();
                    // Waiting ensures each process has ended before the next one is handled and
                    // before the list is returned.
                    process.WaitForExit();
                }
                catch (Exception ex)
                {
                    processState.CloseException = ex;
                }

                // Log
                processStateList.Add(processState);
            }

            // Return
            return processStateList;
        }

        public static Process Parent(this Process process)
        {
            using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Process WHERE ProcessId={process.Id}"))
            {
                var mo = searcher.Get().OfType<ManagementObject>().FirstOrDefault();
                if (mo != null)
                {
                    // The WMI value is converted to text and parsed, so a missing or unparsable id
                    // makes the method return null.
                    var parentId = mo["ParentProcessId"]?.ToString().ToInteger();
                    if (parentId.HasValue)
                    {
                        // Gives null when the parent id no longer belongs to a running process.
                        return GetProcessById(parentId.Value);
                    }
                }
            }

            return null;
        }

        public static IEnumerable<Process> Children(this Process process)
        {
            using (var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Process WHERE ParentProcessId={process.Id}"))
            {
                // ToList runs the query and builds the results before the searcher is disposed.
                // Children that have already exited, or whose id cannot be read, are left out.
                return
                    searcher.Get()
                            .OfType<ManagementObject>()
                            .Select(x =>
                            {
                                var processId = x["ProcessId"]?.ToString().ToInteger();
                                if (processId == null)
                                {
                                    return null;
                                }

                                return GetProcessById(processId.Value);
                            })
                            .Where(x => x != null)
                            .ToList();
            }
        }
    }
}
