/*
 * Reads values attached to enum members through AttachAttribute. The enum value is matched to its
 * declared field by name, and each AttachAttribute on that field becomes a key/value pair. The
 * pairs can then be filtered by key or reduced to the first value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaRio.Infrastructure
{
    /// <summary>
    /// AllowMultiple lets one field carry several values, each with its own optional key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class AttachAttribute : Attribute
    {
        /// <summary>
        /// Attaches a value under a null key. Such a value is returned only when no key filter is
        /// given.
        /// </summary>
        public AttachAttribute(object value) : this(null, value)
        {
        }

        public AttachAttribute(object key, object value)
        {
            Key = key;
            Value = value;
        }

        public object Key { get; private set; }

        public object Value { get; private set; }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// Gives null when no attached value matches.
        /// </summary>
        public static object GetAttachedValue(this Enum field, object key = null)
        {
            return field.GetAttachedValues(key).FirstOrDefault();
        }

        /// <summary>
        /// A null key returns every attached value. Otherwise keys are compared with object.Equals,
        /// so a boxed 1 matches another boxed 1.
        /// </summary>
        public static IEnumerable<object> GetAttachedValues(this Enum field, object key = null)
        {
            return field.GetAttachedKeyValues()
                        .Where(x => key == null || Equals(key, x.Key))
                        .Select(x => x.Value);
        }

        public static IEnumerable<KeyValuePair<object, object>> GetAttachedKeyValues(this Enum field)
        {
            // Finds the field whose name equals the value's ToString(); for example, Color.Red
            // finds the field "Red".
            return field.GetType().GetFields()
                        .FirstOrDefault(x => x.Name == field.ToString())
                        .GetAttachedKeyValues();
        }

        public static IEnumerable<KeyValuePair<object, object>> GetAttachedKeyValues(this System.Reflection.MemberInfo member)
        {
            return member.GetCustomAttributes(typeof(AttachAttribute), false)
                         .OfType<AttachAttribute>()
                         .Select(x => new KeyValuePair<object, object>(x.Key, x.Value));
        }
    }
}
