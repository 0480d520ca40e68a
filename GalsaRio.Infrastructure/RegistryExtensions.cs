/*
 * Reads HKEY_LOCAL_MACHINE values across registry views and maps flags and strings to Bitness. On
 * 64-bit Windows the 64-bit view is searched first and the 32-bit view second, so a value that
 * exists in either one is found.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace GalsaRio.Infrastructure
{
    public static class RegistryExtensions
    {
        private static List<RegistryView> _registryViews;

        static RegistryExtensions()
        {
            // The 32-bit view is always searched. Inserting at index 0 puts the 64-bit view ahead
            // of it.
            _registryViews = new List<RegistryView>
            {
                RegistryView.Registry32
            };

            if (Environment.Is64BitOperatingSystem)
            {
                _registryViews.Insert(0, RegistryView.Registry64);
            }
        }

        public static object HKLM_GetValue(string keyName, string valueName, object defaultValue)
        {
            foreach (var registryView in _registryViews)
            {
                using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    using (var key = localKey.OpenSubKey(keyName))
                    {
                        if (key != null)
                        {
                            // GetValue returns defaultValue itself when the value is absent, and
                            // != on object compares references. So only a result that is not that
                            // same object counts as found; a missing key or value moves on to the
                            // next view.
                            var regValue = key.GetValue(valueName, defaultValue);
                            if (regValue != defaultValue)
                            {
                                return regValue;
                            }
                        }
                    }
                }
            }

            return defaultValue;
        }

        public static Bitness ToBitness(this bool isX64)
        {
            return isX64 ? Bitness.X64 : Bitness.X86;
        }

        /// <summary>
        /// The match ignores case: "X64" gives X64, "x32" and "x86" give X86, and anything else,
        /// including null, gives null.
        /// </summary>
        public static Bitness? ToBitness(this string bitness)
        {
            if ("x86".Equals(bitness, StringComparison.InvariantCultureIgnoreCase))
            {
                return Bitness.X86;
            }

            if ("x32".Equals(bitness, StringComparison.InvariantCultureIgnoreCase))
            {
                return Bitness.X86;
            }

            if ("x64".Equals(bitness, StringComparison.InvariantCultureIgnoreCase))
            {
                return Bitness.X64;
            }

            return null;
        }
    }
}
