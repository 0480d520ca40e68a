/*
 * Writes the IM provider's state and process id as DWORD values under the RCIM key in HKCU, so
 * both values always change together.
 */
using actions;
using Microsoft.Win32;

namespace GalsaRio.IM.Host
{
    /// <summary>
    /// Reports the IM provider's state where Office reads it, under HKCU's RCIM provider key.
    /// </summary>
    public static class IMProviderStatus
    {
        public const int Running = 2;
        public const int NotStarted = 0;

        public static void RCIMUpRunning(int processId)
        {
            Write(Running, processId);
        }

        public static void RCIMNotStarted()
        {
            // A process id of 0 goes out with NotStarted, so no id from an earlier run stays in
            // the key.
            Write(NotStarted, 0);
        }

        private static void Write(int upAndRunning, int processId)
        {
            // CreateSubKey opens the key when it exists and creates it otherwise, so the first
            // report needs no setup.
            using (var key = Registry.CurrentUser.CreateSubKey(Constants.RCIMKey))
            {
                key.SetValue(Constants.UpAndRunning, upAndRunning, RegistryValueKind.DWord);
                key.SetValue(Constants.ProcessId, processId, RegistryValueKind.DWord);
            }
        }
    }
}
