/*
 * Locates the notification host executable and wraps it in a Processor; for example, base
 * directory "bin" and prefix "Foo" give "bin" combined with "Foo.Notification.Host.exe".
 */
using System.IO;

using GalsaRio.Infrastructure.Processors;

namespace GalsaRio.Notification
{
    public class NotificationProcessor : Processor
    {
        public static NotificationProcessor Create(string baseDirectory, string priorAssemblyName)
        {
            var filename = $"{priorAssemblyName}.Notification.Host.exe";
            var path = Path.Combine(baseDirectory, filename);
            return new NotificationProcessor(path);
        }

        public NotificationProcessor(string executablePath)
            : base(executablePath, false)
        {
        }
    }
}
