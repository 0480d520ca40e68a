/*
 * Mutable log record; writers may overwrite Tag, and Timestamp drives file naming and duplicate
 * checks.
 */
using System;

namespace GalsaRio.Infrastructure.Loggers
{
    public class LogItem
    {
        public LogType Type { get; set; }

        public string Tag { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }
        
        public DateTime Timestamp { get; set; }
    }
}
