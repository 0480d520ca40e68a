/*
 * Logging contract: level helpers for titled messages or an exception, WriteLog for a prepared
 * LogItem, and Clear.
 */
using System;

namespace GalsaRio.Infrastructure.Loggers
{
    public interface ILogger
    {
        void Error(string title, Exception ex);

        void Error(string title, string message = null);

        void Warn(string title, string message = null);

        void Debug(string title, string message = null);

        void Info(string title, string message = null);

        void WriteLog(LogItem log);

        void Clear();
    }
}
