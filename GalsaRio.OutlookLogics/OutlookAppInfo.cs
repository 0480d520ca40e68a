/*
 * Reads the major version of a running Outlook and decides whether that Outlook is 64-bit. Bitness
 * comes from the registry entry for that version when one exists, otherwise from the current
 * process. When registry and process disagree, a warning is logged and the registry value is kept.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using System.Security;

using GalsaRio.Infrastructure;
using GalsaRio.OutlookLogics.Helpers;


namespace GalsaRio.OutlookLogics
{
    public class OutlookAppInfo
    {
        public OutlookAppInfo(Microsoft.Office.Interop.Outlook.Application application)
        {
            // Only the text before the first dot is parsed, so "16.0.1234.1000" gives 16. A
            // non-numeric major part makes Int32.Parse throw out of the constructor.
            OutlookVersion = Int32.Parse( application.Version.Split('.')[0]);
            IsX64Outlook = GetOutlookBitness(OutlookVersion, Environment.Is64BitProcess) == Bitness.X64;
        }
        public bool IsX64Outlook { get; private set; }
        public int OutlookVersion { get; private set; }

        private static Bitness GetOutlookBitness(int outlookVersion, bool is64BitProcess)
        {
            var processBitness = is64BitProcess.ToBitness();
            Bitness? outlookBitness = null;
            // The registry is queried with the major version plus ".0", so version 16 looks up
            // "16.0". A null result means no registry bitness was found.
            var outlookRegistryBitness = RegistryHelper.GetOutlookBitness($"{outlookVersion}.0");
            if (outlookRegistryBitness != null)
            {
                outlookBitness = outlookRegistryBitness.Value;

                Logger.Instance.Info("detected registry bitness", outlookRegistryBitness.Value.ToString());
                if (outlookRegistryBitness.Value != processBitness)
                {
                    Logger.Instance.Warn("detected different bitness", $"registry {outlookRegistryBitness.Value} while process {processBitness}");
                }
            }
            else
            {
                outlookBitness = processBitness;
                Logger.Instance.Info("detected process bitness", processBitness.ToString());
            }

            // Both branches assign outlookBitness, so reading Value here cannot throw.
            return outlookBitness.Value;
        }
    }
}
