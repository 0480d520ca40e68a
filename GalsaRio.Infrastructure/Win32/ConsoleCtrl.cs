/*
 * Registers a console control handler through Win32 SetConsoleCtrlHandler and returns a
 * Subscription that unregisters it on Dispose. The callback runs for Ctrl+C, console close and
 * shutdown events; Ctrl+Break and logoff are ignored.
 */
using System.Runtime.InteropServices;

namespace GalsaRio.Infrastructure.Win32
{
    public class ConsoleCtrl
    {
        [DllImport("Kernel32", EntryPoint = "SetConsoleCtrlHandler")]
        private static extern bool SetConsoleCtrlHandler(EventHandler handler, bool add);

        public delegate bool EventHandler(CtrlType sig);

        public enum CtrlType
        {
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT = 1,
            CTRL_CLOSE_EVENT = 2,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT = 6
        }

        public class Subscription : System.IDisposable
        {
            public Subscription(bool result, EventHandler handler)
            {
                Result = result;
                // Holding the delegate here keeps it reachable while native code can call it, for
                // as long as the Subscription itself is kept.
                Handler = handler;
            }

            /// <summary>
            /// The return value of the registration call, true when the handler was added.
            /// </summary>
            public bool Result { get; private set; }

            public EventHandler Handler { get; private set; }

            public void Dispose()
            {
                if (Handler != null)
                {
                    SetConsoleCtrlHandler(Handler, false);
                    // Clearing Handler makes a second Dispose do nothing.
                    Handler = null;
                }
            }
        }

        public static Subscription AddHandler(System.Action action)
        {
            var handler = new EventHandler(type =>
            {
                switch (type)
                {
                    case CtrlType.CTRL_C_EVENT:
                    case CtrlType.CTRL_CLOSE_EVENT:
                    case CtrlType.CTRL_SHUTDOWN_EVENT:
                        action.Invoke();
                        break;
                }

                // Returning false lets the next handler in the chain, and in the end the default
                // one, also handle the event.
                return false;
            });

            return new Subscription(SetConsoleCtrlHandler(handler, true), handler);
        }
    }
}
