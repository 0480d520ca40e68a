/*
 * Shared helpers for the loggers. They build a log item's one-line text, name and parse daily log
 * files, and turn a folder path into a mutex name. They also detect a repeat of the previously
 * written item.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace GalsaRio.Infrastructure.Loggers
{
    public class LoggerHelper
    {
        public const int MutexNameMaxLength = 260;

        /// Mutex name cannot contains: ':', ' ', '\', '/'
        public static string FormalizeMutexId(string input)
        {
            // Example: C:\Logs\My App becomes C-Logs-MyApp; results longer than 260 characters
            // keep their first 260.
            var result = input.Replace(":", string.Empty)
                .Replace(" ", string.Empty)
                .Replace("\\", "-")
                .Replace("/", "-");

            if (result.Length > MutexNameMaxLength)
            {
                result = result.Substring(0, MutexNameMaxLength);
            }

            return result;
        }

        public static string GetDateName(DateTime datetime)
        {
            return datetime.ToString("yyyyMMdd");
        }

        public static DateTime? GetFileDate(string fileName)
        {
            var ext = Regex.Escape(Path.GetExtension(fileName));
            // Needs eight digits directly before the extension at the path's end, so
            // app-yyyyMMdd.log matches and app.log does not.
            var match = Regex.Match(fileName, @"[0-9]{8}" + ext + "$");
            if (match.Success)
            {
                // Digits forming no real date, such as month 13, make the DateTime constructor
                // throw.
                return new DateTime
                (
                    year: match.Value.Substring(0, 4).ToInteger(1970),
                    month: match.Value.Substring(4, 2).ToInteger(1),
                    day: match.Value.Substring(6, 2).ToInteger(1)
                );
            }

            return null;
        }

        public static string FormatTimestamp(DateTime datetime, bool includeDate)
        {
            var format = includeDate ? "yyyy-MM-dd HH:mm:ss.fff" : "HH:mm:ss.fff";
            return datetime.ToString(format);
        }

        /// <summary>
        /// Built log message from log
        /// </summary>
        /// <param name="log">Log Item</param>
        /// <param name="fullTimestamp">Included date</param>
        /// <returns>
        /// Message with the following format
        ///     [date time] [log type] [[tag]] [title] [message]
        /// </returns>
        public static string FormatMessage(LogItem log, bool fullTimestamp)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }

            var timestamp = FormatTimestamp(log.Timestamp, fullTimestamp);
            // The tag is written without brackets and dropped with its space when empty. Warning,
            // tag Net, title Retry, message timeout gives [HH:mm:ss.fff] [warning] Net Retry
            // timeout.
            var tag = string.IsNullOrEmpty(log.Tag) ? string.Empty : " " + log.Tag;
            return $"[{timestamp}] [{log.Type.ToString().ToLower()}]{tag} {log.Title} {log.Message}";
        }

        public static bool IsLogDuplicated(LogItem curr, LogItem prev, int inSeconds = 10)
        {
            if (curr == null)
            {
                throw new ArgumentNullException(nameof(curr));
            }

            // A repeat needs equal Type, Title and Message, with the current item at most
            // inSeconds after the previous one. Tag is not compared, and an earlier current
            // timestamp also counts.
            if (prev == null || prev.Type != curr.Type || prev.Title != curr.Title || prev.Message != curr.Message || (curr.Timestamp - prev.Timestamp) > TimeSpan.FromSeconds(inSeconds))
            {
                return false;
            }

            return true;
        }
    }
}
