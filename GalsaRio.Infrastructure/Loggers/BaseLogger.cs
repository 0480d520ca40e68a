/*
 * Supplies the level helpers for subclasses. Each helper wraps title and message in a LogItem
 * stamped with this logger's Tag and local time, then hands it to the subclass's WriteLog.
 */
using System;

namespace GalsaRio.Infrastructure.Loggers
{
    public abstract class BaseLogger : ILogger
    {
        #region Implements ILogger

        public string Tag { get; set; }

        /// <summary>
        /// The exception's ToString text, stack trace included, becomes the message; a null
        /// exception gives a null message.
        /// </summary>
        public void Error(string title, Exception ex) => WriteLog(LogType.Error, title, ex?.ToString());

        public void Error(string title, string message = null) => WriteLog(LogType.Error, title, message);

        public void Warn(string title, string message = null) => WriteLog(LogType.Warning, title, message);

        public void Debug(string title, string message = null) => WriteLog(LogType.Debug, title, message);

        public void Info(string title, string message = null) => WriteLog(LogType.Info, title, message);
        
        private void WriteLog(LogType type, string title, string message)
        {
            WriteLog(new LogItem()
            {
                Type = type,
                Tag = Tag,
                Title = title,
                Message = message,
                Timestamp = DateTime.Now,
            });
        }

        public abstract void WriteLog(LogItem log);

        public abstract void Clear();


        #endregion
    }
}
