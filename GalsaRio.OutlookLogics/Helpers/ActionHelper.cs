/*
 * Runs queued, logged steps on a Windows Forms synchronization context. Run captures the context
 * and calls RunNext, which runs steps until it meets one whose delay has not yet been waited. It
 * then schedules itself back onto that context when the delay ends and carries on. Each step goes
 * through LogElapsed, so a failing step is logged and the sequence continues.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GalsaRio.Infrastructure;

namespace GalsaRio.OutlookLogics.Helpers
{
    /// <summary>
    /// Runs named steps in the order they were added, each on the thread that called Run; a step's
    /// delay is waited without blocking that thread.
    /// </summary>
    public class ActionHelper : IDisposable
    {
        private class Step
        {
            public string Name;
            public Action Action;
            public TimeSpan Delay;
            /// <summary>
            /// Marks that this step's delay was already scheduled, so the resumed RunNext runs the
            /// step instead of waiting again.
            /// </summary>
            public bool Waited;
        }

        private readonly Queue<Step> _steps = new Queue<Step>();
        private SynchronizationContext _context;

        public bool IsRunning { get; private set; }

        public bool IsCompleted { get; private set; }

        public bool IsDisposed { get; private set; }

        public ActionHelper Add(string name, Action action, TimeSpan? delay = null)
        {
            _steps.Enqueue(new Step { Name = name, Action = action, Delay = delay ?? TimeSpan.Zero });
            return this;
        }

        public void Run()
        {
            // A second Run while steps are pending is ignored. After completion IsRunning is
            // false, so Run can start again on steps added later.
            if (IsRunning || IsDisposed)
            {
                return;
            }

            // The caller's Forms context is reused when there is one; otherwise a new one is
            // created.
            _context = SynchronizationContext.Current as WindowsFormsSynchronizationContext ?? new WindowsFormsSynchronizationContext();
            IsRunning = true;
            RunNext();
        }

        private void RunNext()
        {
            while (!IsDisposed && _steps.Count > 0)
            {
                var step = _steps.Peek();
                // The step stays at the head of the queue during its delay, so steps added
                // meanwhile run after it.
                if (step.Delay > TimeSpan.Zero && !step.Waited)
                {
                    step.Waited = true;
                    // Posting back instead of running on the delay's continuation thread keeps
                    // every step on the captured context.
                    Task.Delay(step.Delay).ContinueWith(_ => _context.Post(x => RunNext(), null));
                    return;
                }

                _steps.Dequeue();
                LogElapsed(step.Name, step.Action);
            }

            IsRunning = false;
            // If Dispose emptied the queue during a delay, the resumed loop ends with IsCompleted
            // false.
            IsCompleted = !IsDisposed;
        }

        /// <summary>
        /// Runs the action, logs how long it took and returns its exception, if any.
        /// </summary>
        public static Exception LogElapsed(string title, Action action)
        {
            var watch = Stopwatch.StartNew();
            Exception exception = null;
            try
            {
                action();
            }
            catch (Exception ex)
            {
                exception = ex;
                Logger.Instance.Error(title, ex);
            }

            Logger.Instance.Info(title, $"elapsed {watch.ElapsedMilliseconds} ms");
            return exception;
        }

        public void Dispose()
        {
            IsDisposed = true;
            _steps.Clear();
        }
    }
}
