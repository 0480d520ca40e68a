using System;
using actions;
using GalsaRio.Infrastructure;

namespace GalsaRio.OutlookLogics.Helpers
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Outlook's "Bitness" value ("x64" or "x86") for a version such as "16.0"; null when absent.
        /// </summary>
        public static Bitness? GetOutlookBitness(string outlookVersion)
        {
            return RegistryExtensions.HKLM_GetValue($@"Software\Microsoft\Office\{outlookVersion}\Outlook", "Bitness", null)?.ToString().ToBitness();
        }

        /// <summary>
        /// The installer's CheckUpdate parameter: 1 or true is on; null when absent.
        /// </summary>
        public static bool? IsCheckUpdateOn(string shortAppName)
        {
            var value = RegistryExtensions.HKLM_GetValue(Constants.GetInstallParametersRegistryKey(shortAppName), Constants.InstallParameters_CheckUpdate, null)?.ToString();
            if (value == null)
            {
                return null;
            }

            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
