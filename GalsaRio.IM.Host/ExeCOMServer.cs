using System;
using System.Threading;

namespace GalsaRio.IM.Host
{
    /// <summary>
    /// The lifetime of the out-of-process COM server that Office's contact card calls. Registering
    /// its classes with the system is the host's side and is not done here.
    /// </summary>
    public class ExeCOMServer
    {
        private readonly ManualResetEvent _stopped = new ManualResetEvent(false);

        public static ExeCOMServer Instance { get; } = new ExeCOMServer();

        private ExeCOMServer()
        {
        }

        /// <summary>
        /// Raised once the server is ready to take calls.
        /// </summary>
        public event EventHandler ComRegistryReady;

        /// <summary>
        /// Starts the server holding its keep-alive lock, and blocks until Stop or Unlock.
        /// </summary>
        public void Run()
        {
            _stopped.Reset();
            ComRegistryReady?.Invoke(this, EventArgs.Empty);
            _stopped.WaitOne();
        }

        /// <summary>
        /// Releases the keep-alive lock, which ends Run.
        /// </summary>
        public void Unlock()
        {
            Stop();
        }

        public void Stop()
        {
            _stopped.Set();
        }
    }
}
