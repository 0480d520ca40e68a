/*
 * Writes log items to the Windows event log under a given source, registering that source in the
 * Application log at construction. It skips a repeat of the last written item and stamps its own
 * Tag. Write failures are swallowed, and Clear does nothing.
 */
using System;
using System.Diagnostics;

namespace GalsaRio.Infrastructure.Loggers
{
    public class SystemEventLogger : BaseLogger
    {
        private readonly string _source;
        private LogItem _prevLog;

        public SystemEventLogger(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                throw new ArgumentNullException(nameof(source));
            }

            _source = source;
            // Exceptions from checking or creating the source are not caught, so they leave the
            // constructor.
            EnsureSource(_source);
        }

        public override void WriteLog(LogItem log)
        {
            if (log == null)
            {
                return;
            }

            try
            {
                if (!LoggerHelper.IsLogDuplicated(log, _prevLog))
                {
                    if (Tag != null)
                    {
                        log.Tag = Tag;
                    }

                    WriteSystemEvent(_source, log);
                    _prevLog = log;
                }
            }
            catch
            {
                // Hide all exceptions
            }
        }

        public override void Clear()
        {
        }

        private static void WriteSystemEvent(string source, LogItem log)
        {
            // Uses the full date-time timestamp, and MapType picks the entry type from the level.
            var message = LoggerHelper.FormatMessage(log, true);
            var entryType = MapType(log.Type);

            EventLog.WriteEntry(source, message, entryType);
        }

        private static void EnsureSource(string source)
        {
            if (!EventLog.SourceExists(source))
            {
                EventLog.CreateEventSource(source, "Application");
            }
        }

        #region Log Type

        public static EventLogEntryType MapType(LogType type)
        {
            switch (type)
            {
                case LogType.Error:
                    return EventLogEntryType.Error;
                case LogType.Warning:
                    return EventLogEntryType.Warning;
                case LogType.Info:
                // Debug and any other value fall through to Information.
                default:
                    return EventLogEntryType.Information;
            }
        }

        #endregion
    }
}
