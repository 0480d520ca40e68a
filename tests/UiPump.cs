using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace GalsaRio.Tests
{
    /// <summary>
    /// Runs the test thread's message loop, as a program's UI thread would, until a condition holds.
    /// </summary>
    public static class UiPump
    {
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }

                Application.DoEvents();
                Thread.Sleep(10);
            }

            return true;
        }
    }
}
