/*
 * Contract for starting, shutting down and killing an external process, plus monitoring it.
 */
using System.Collections.Generic;

namespace GalsaRio.Infrastructure.Processors
{
    public interface IProcessor
    {
        StartStatus Start(IEnumerable<string> args = null);

        bool Shutdown();

        int KillAll();

        void Monitor();
    }
}
