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
        private int _locks;

        public static ExeCOMServer Instance { get; } = new ExeCOMServer();

        private ExeCOMServer()
        {
        }

        /// <summary>
        /// Raised once the server is ready to take calls.
        /// </summary>
        public event EventHandler ComRegisteryReady;

        /// <summary>
        /// Starts the server holding one keep-alive lock, and blocks until Stop or until the last
        /// lock is released.
        /// </summary>
        public void Run()
        {
            _stopped.Reset();
            Interlocked.Exchange(ref _locks, 1);
            ComRegisteryReady?.Invoke(this, EventArgs.Empty);
            _stopped.WaitOne();
        }

        public int Unlock()
        {
            var locks = Interlocked.Decrement(ref _locks);
            if (locks == 0)
            {
                Stop();
            }

            return locks;
        }

        public void Stop()
        {
            _stopped.Set();
        }
    }
}
