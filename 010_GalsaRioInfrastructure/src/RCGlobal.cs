using System.Collections;

namespace GalsaRio.Infrastructure
{
    /// <summary>
    /// A process-wide key/value store with no locking. Get casts the stored value, so a stored
    /// value of the wrong type throws InvalidCastException, and a missing key gives default.
    /// </summary>
    public class RCGlobal
    {
        private static Hashtable DynamicConstants = new Hashtable();

        public static void Set(object key, object value)
        {
            DynamicConstants[key] = value;
        }

        public static bool Remove(object key)
        {
            if (DynamicConstants.ContainsKey(key))
            {
                DynamicConstants.Remove(key);
                return true;
            }

            return false;
        }

        public static TValue Get<TValue>(object key)
        {
            if (DynamicConstants.ContainsKey(key))
            {
                return (TValue)DynamicConstants[key];
            }
            
            return default(TValue);
        }
    }
}
