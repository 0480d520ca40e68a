/*
 * Extension methods that run an action on the thread that owns a Windows Forms control. The call
 * is marshalled when InvokeRequired is true and run directly otherwise, and both methods return
 * the control so calls can be chained.
 */
using System;
using System.Windows.Forms;

namespace GalsaRio.OutlookLogics
{
    public static class FormExtensions
    {
        public static T SafeInvoke<T>(this T control, Action action)
            where T : Control
        {
            if (action != null)
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(action);
                }
                else
                {
                    action();
                }
            }

            return control;
        }

        /// <summary>
        /// Unlike SafeInvoke, the marshalled case queues the action and returns at once. On the
        /// owning thread the action still runs synchronously.
        /// </summary>
        public static T SafeBeginInvoke<T>(this T control, Action action)
            where T : Control
        {
            if (action != null)
            {
                if (control.InvokeRequired)
                {
                    control.BeginInvoke(action);
                }
                else
                {
                    action();
                }
            }

            return control;
        }
    }
}
