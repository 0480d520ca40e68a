/*
 * Wraps named mutexes shared across processes. It provides creation with an access rule for
 * everyone, create and open calls that return null instead of throwing, a wait that treats an
 * abandoned mutex as acquired, and a per-session name suffix. ProcessMonitor uses these to tie a
 * watched process to a lock it holds.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace GalsaRio.Infrastructure
{
    public static class MutexExtensions
    {
        /// <summary>
        /// Creates a mutex every user can open
        /// </summary>
        public static Mutex CreateGlobal(string mutexId, out bool createdNew)
        {
            // The world SID with FullControl lets processes under any account open, wait on and
            // release the mutex. It is created unowned, so the caller must still wait on it to
            // hold the lock.
            var rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl,
                AccessControlType.Allow);

            var security = new MutexSecurity();
            security.AddAccessRule(rule);

            return new Mutex(false, mutexId, out createdNew, security);
        }

        public static Mutex TryCreateGlobal(string mutexId, out bool createdNew)
        {
            try
            {
                return CreateGlobal(mutexId, out createdNew);
            }
            catch
            { }

            // Any exception gives null, with createdNew set to false.
            createdNew = false;
            return null;
        }

        public static Mutex TryCreateGlobal(string mutexId)
        {
            bool createdNew;
            return TryCreateGlobal(mutexId, out createdNew);
        }

        public static Mutex TryOpenExisting(string mutexId)
        {
            try
            {
                Mutex mutex;
                // FullControl is requested so the opened handle can both wait on the mutex and
                // release it.
                if (Mutex.TryOpenExisting(mutexId, MutexRights.FullControl, out mutex))
                {
                    return mutex;
                }
            }
            catch
            { }

            return null;
        }

        public static bool WaitOneEx(this Mutex mutex, int millisecondsTimeout)
        {
            bool success = false;

            try
            {
                success = mutex.WaitOne(millisecondsTimeout);
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex still passes ownership to the waiting thread, so it counts as
                // acquired and the caller must release it.
                success = true;
            }

            return success;
        }

        public static string CurrentUserOnly(this string mutexId)
        {
            var sessionId = ProcessExtensions.CurrentSessionID;
            // For example, "Lock" in session 1 becomes "Lock-1".
            return $"{mutexId}-{sessionId}"; // Only current user
        }
    }
}
