/*
 * Process-wide key/value store kept in one static Hashtable shared by all callers.
 */
using System.Collections;

namespace GalsaRio.Infrastructure
{
    public class RCGlobal
    {
        /// <summary>
        /// Hashtable rejects null keys, so each method throws ArgumentNullException when given a
        /// null key.
        /// </summary>
        private static Hashtable _dynamicConstants = new Hashtable();

        public static void Set(object key, object value)
        {
            // Overwrites any existing value for the key.
            _dynamicConstants[key] = value;
        }

        public static bool Remove(object key)
        {
            if (_dynamicConstants.ContainsKey(key))
            {
                _dynamicConstants.Remove(key);
                return true;
            }

            return false;
        }

        public static TValue Get<TValue>(object key)
        {
            if (_dynamicConstants.ContainsKey(key))
            {
                // The stored value must be castable to TValue, or the cast throws. Missing keys
                // give default(TValue).
                return (TValue)_dynamicConstants[key];
            }
            
            return default(TValue);
        }
    }
}
