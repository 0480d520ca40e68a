/*
 * Prints each log item as one console line with a time-only timestamp. Any failure is swallowed,
 * and Clear does nothing.
 */
using System;

namespace GalsaRio.Infrastructure.Loggers
{
    public class ConsoleLogger : BaseLogger
    {
        public override void WriteLog(LogItem log)
        {
            if (log == null)
            {
                return;
            }

            try
            {
                // A non-null Tag replaces the item's own tag on the shared LogItem before
                // formatting.
                if (Tag != null)
                {
                    log.Tag = Tag;
                }

                WriteConsole(log);
            }
            catch
            {
                // Hide all exception
            }
        }

        private static void WriteConsole(LogItem log)
        {
            var message = LoggerHelper.FormatMessage(log, false);
            Console.WriteLine(message);
        }

        public override void Clear()
        {
        }
    }
}
