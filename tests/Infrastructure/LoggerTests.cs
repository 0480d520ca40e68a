/*
 * Checks the logging code: the shared Logger writing into a dated file under the default logs
 * folder, FileLogger dropping close repeats, and Clear removing old dated files. Each test uses a
 * fresh marker or folder, so its output can be told apart.
 */
using System;
using System.IO;
using System.Linq;
using GalsaRio.Infrastructure;
using GalsaRio.Infrastructure.Loggers;
using Xunit;

namespace GalsaRio.Tests.Infrastructure
{
    public class LoggerTests
    {
        [Fact]
        public void Logger_WritesTodaysDatedFileUnderTheLogsFolder()
        {
            var marker = Guid.NewGuid().ToString();

            // The random marker makes this line unique within today's shared log file.
            Logger.Instance.Info("logger test", marker);

            var today = LoggerHelper.GetDateName(DateTime.Now);
            // Single expects exactly one file in the logs folder named with today's date.
            var file = Directory.GetFiles(Logger.DefaultLogsPath(), "*" + today + ".log").Single();
            Assert.Contains($"[info] [tests] logger test {marker}", File.ReadAllText(file));
        }

        [Fact]
        public void FileLogger_SkipsARepeatWithinTenSecondsButNotALaterOne()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var logger = new FileLogger(folder, new FileLogger.Options { FileName = "t.log", FileByDate = false });
            var now = DateTime.Now;
            // Each item is a warning with the same title and message, stamped the given number of
            // seconds after now.
            LogItem Item(int seconds) => new LogItem { Type = LogType.Warning, Title = "same", Message = "m", Timestamp = now.AddSeconds(seconds) };

            logger.WriteLog(Item(0));
            // At 5 s it repeats the item at 0 s within ten seconds and is skipped; the one at 20 s
            // is written.
            logger.WriteLog(Item(5));
            logger.WriteLog(Item(20));
            // Only 1 s after the last write, this item is still written because its type differs,
            // giving three lines in all.
            logger.WriteLog(new LogItem { Type = LogType.Error, Title = "same", Message = "m", Timestamp = now.AddSeconds(21) });

            var lines = File.ReadAllLines(Path.Combine(folder, "t.log"));
            Assert.Equal(3, lines.Length);
            Assert.EndsWith("[warning] same m", lines[1]);
            Assert.Contains("[error] same m", lines[2]);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FileLogger_Clear_RemovesDatedFilesPastTheKeptDaysOnly()
        {
            // A folder relative to the working folder, not made before the first log.
            var folder = Guid.NewGuid().ToString();
            var logger = new FileLogger(folder, new FileLogger.Options { FileName = "app.log", FileByDate = true, KeepDays = 30 });
            // Clear on a folder that does not exist yet is expected to complete without error.
            logger.Clear();
            logger.Info("today");
            // With KeepDays 30, the file 31 days old is removed, while the file 30 days old and
            // today's file stay.
            var old = Path.Combine(folder, "app-" + LoggerHelper.GetDateName(DateTime.Today.AddDays(-31)) + ".log");
            var recent = Path.Combine(folder, "app-" + LoggerHelper.GetDateName(DateTime.Today.AddDays(-30)) + ".log");
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");

            logger.Clear();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            Assert.True(File.Exists(Path.Combine(folder, "app-" + LoggerHelper.GetDateName(DateTime.Now) + ".log")));
            Directory.Delete(folder, true);
        }
    }
}
