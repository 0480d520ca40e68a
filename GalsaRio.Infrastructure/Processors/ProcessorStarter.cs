/*
 * Builds an unstarted Process for a path and argument list, hiding its window unless UI is wanted.
 * The caller starts and disposes it.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace GalsaRio.Infrastructure.Processors
{
    public class ProcessorStarter
    {
        public static Process Create(string appPath, IEnumerable<string> args, bool withUI = false)
        {
            // Arguments pass through FormalizeArguments and are joined with single spaces.
            var processArgs = args.FormalizeArguments().JoinStr(" ");
            var processInfo = new ProcessStartInfo()
            {
                FileName = appPath,
                Arguments = processArgs,
                CreateNoWindow = !withUI,
                WindowStyle = withUI ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden
            };

            return new Process()
            {
                StartInfo = processInfo,
            };
        }
    }
}
