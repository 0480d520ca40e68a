/*
 * Provides a static, process-wide logging entry point. Init stores the options, writes startup
 * entries and hooks unhandled exceptions. Instance builds an aggregate logger around a file logger
 * the first time it is read, using whatever options are stored at that moment, and then caches it.
 * So options must reach Init before anything else reads Instance, and a later Init does not change
 * the log path, file name or tag.
 */
using GalsaRio.Infrastructure.Loggers;
using System;
using System.Diagnostics;
using System.IO;

namespace GalsaRio.Infrastructure
{
    public class Logger
    {
        public class Options
        {
            public string LogsTag { get; set; }

            public string LogsPath { get; set; }

            public string FileName { get; set; }

            /// <summary>
            /// When true, Init writes a dashed separator line before the startup entry.
            /// </summary>
            public bool StartLine { get; set; }
        }

        public static void Init(Options options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
            if (_options.StartLine)
            {
                Instance.Info("------------------------------", null);
            }

            var process = Process.GetCurrentProcess();

            Instance.Info("logger init", $"[{process.ProcessName} {process.Id}]");

            // Removing the handler before adding it keeps a single subscription when Init runs
            // more than once.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is logged through ToString, so for Exception objects the type,
            // message and stack trace are written.
            Instance.Error(nameof(CurrentDomain_UnhandledException), e.ExceptionObject?.ToString());
        }

        public static ILogger Instance
        {
            get
            {
                if (_innerLogger == null)
                {
                    var logsPath = DefaultLogsPath();
                    var logsFileName = _options?.FileName;
                    var logsTag = _options?.LogsTag;

                    var aggregateLogger = new AggregateLogger();
                    aggregateLogger.Tag = logsTag;
                    aggregateLogger.Add(new FileLogger(logsPath, new FileLogger.Options
                    {
                        FileName = logsFileName,
                        FileByDate = true,
                        MutexLock = true,
                        KeepDays = 30
                    }));

                    _innerLogger = aggregateLogger;
                }

                return _innerLogger;
            }
        }

        public static string DefaultLogsPath()
        {
            var logsPath = _options?.LogsPath;
            // When no LogsPath is set, or Init has not run, falls back to a "logs" folder inside a
            // fixed subfolder of the user's application data folder.
            logsPath = string.IsNullOrWhiteSpace(logsPath)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "com.telrario.outlookaddin.debug", "logs")
                : logsPath;
            return logsPath;
        }

        private static Options _options;
        private static ILogger _innerLogger;
    }
}
