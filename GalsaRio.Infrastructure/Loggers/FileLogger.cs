/*
 * Appends one formatted line per log item to a file in one folder, named by the item's date, a
 * fixed name, or both. A named global mutex can serialize writers across processes. WriteLog takes
 * the lock, drops a repeat of the last written item, stamps the Tag and appends through WriteFile.
 * Clear deletes dated files older than KeepDays.
 */
using System;
using System.IO;
using System.Threading;

namespace GalsaRio.Infrastructure.Loggers
{
    public class FileLogger : BaseLogger
    {
        /// <summary>
        /// Also serves as the default FileName; its base name is empty, so default files are named
        /// by date alone, as yyyyMMdd.log.
        /// </summary>
        public const string DefaultFileExtension = ".log";

        private readonly string _folderPath;
        private readonly Options _options;
        private readonly Mutex _writeMutex;
        /// <summary>
        /// Last item actually written; skipped duplicates and failed writes leave it unchanged.
        /// </summary>
        private LogItem _prevLog;

        public FileLogger(string folderPath, FileLogger.Options options = null)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                throw new ArgumentNullException(nameof(folderPath));
            }

            _folderPath = folderPath;
            // Caller options are used as given, so unless FileName or FileByDate is set,
            // GetFileName throws on every write and nothing is logged.
            _options = options ?? new Options
            {
                FileName = DefaultFileExtension,
                FileByDate = true,
            };

            if (_options.MutexLock == true)
            {
                // The lock name comes from the folder path string, so loggers using the same path
                // share one lock across processes.
                var mutexId = LoggerHelper.FormalizeMutexId(_folderPath);
                _writeMutex = MutexExtensions.TryCreateGlobal(mutexId);
            }
        }

        public override void WriteLog(LogItem log)
        {
            if (log == null)
            {
                return;
            }

            // Writes go ahead when WaitOneEx(500) returns true or no mutex exists; otherwise the
            // item is dropped. ReleaseMutex therefore only follows a successful wait.
            if (_writeMutex?.WaitOneEx(500) == true || _writeMutex == null)
            {
                try
                {
                    if (!LoggerHelper.IsLogDuplicated(log, _prevLog))
                    {
                        if (Tag != null)
                        {
                            log.Tag = Tag;
                        }

                        WriteFile(log);
                        _prevLog = log;
                    }
                }
                catch
                {
                    // Hide all exceptions
                }
                finally
                {
                    _writeMutex?.ReleaseMutex();
                }
            }
        }

        public override void Clear()
        {
            // The folder is made with the first log, so before it there is nothing to clear.
            if (_options.KeepDays != null && Directory.Exists(_folderPath))
            {
                var today = DateTime.Today;
                // Each file name comes with the folder in front of it.
                foreach (var fileName in Directory.GetFiles(_folderPath, "*" + GetFileExtension(), SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        // Files without eight date digits right before the extension fall back to
                        // their creation date; invalid date digits throw and that file is skipped.
                        var fileDate = LoggerHelper.GetFileDate(fileName);
                        if (fileDate == null)
                        {
                            var info = new FileInfo(fileName);
                            fileDate = info.CreationTime.Date;
                        }

                        if (fileDate != null)
                        {
                            // With KeepDays 7, a file dated 8 days ago gives TotalDays 8 and is
                            // deleted; one 7 days old stays.
                            if ((today - fileDate.Value).TotalDays > _options.KeepDays)
                            {
                                File.Delete(fileName);
                            }
                        }
                    }
                    catch
                    {
                        // Do nothing
                    }
                }
            }
        }
        
        private void WriteFile(LogItem log)
        {
            var message = LoggerHelper.FormatMessage(log, true);
            // Adds a line break unless the text already ends with one, so each entry starts on its
            // own line.
            if (!message.EndsWith(Environment.NewLine))
            {
                message += Environment.NewLine;
            }

            DirectoryExtensions.EnsureDirectory(_folderPath);
            // The item's Timestamp picks the file, not the current time.
            var fileName = GetFileName(log.Timestamp);
            var fileExtension = GetFileExtension();

            var fullFileName = Path.Combine(_folderPath, fileName + fileExtension);
            using (var stream = new FileStream(fullFileName, FileMode.Append))
            using (var writer = new StreamWriter(stream))
            {
                writer.Write(message);
            }
        }

        private string GetFileName(DateTime timestamp)
        {
            string result = string.Empty;
            if (!string.IsNullOrWhiteSpace(_options.FileName))
            {
                result = Path.GetFileNameWithoutExtension(_options.FileName);
            }

            if (_options.FileByDate == true)
            {
                var datetime = LoggerHelper.GetDateName(timestamp);
                // Example: FileName app.txt with FileByDate gives app-yyyyMMdd plus .txt; with
                // FileByDate false it gives plain app.
                result += !string.IsNullOrEmpty(result) ? "-" + datetime : datetime;
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                throw new ArgumentNullException("Please setup FileName or enable FileByDate");
            }

            return result;
        }

        private string GetFileExtension()
        {
            // A FileName with no extension yields an empty extension.
            if (string.IsNullOrWhiteSpace(_options.FileName))
            {
                return DefaultFileExtension;
            }

            return Path.GetExtension(_options.FileName);
        }

        #region Options

        /// <summary>
        /// FileByDate and MutexLock count only when true; a null KeepDays makes Clear do nothing.
        /// </summary>
        public class Options
        {
            public string FileName { get; set; }

            public bool? FileByDate { get; set; }

            public bool? MutexLock { get; set; }

            public int? KeepDays { get; set; }
        }

        #endregion
    }
}
