/*
 * Helpers for the telephony and meeting integrations. They build a JavaScript snippet that
 * forwards an action to a page-side interactor, read shell commands from the registry to detect
 * installed clients, and start those clients as processes. GetValueByKey is the shared registry
 * reader. The softphone methods parse its result into an executable path and an argument template,
 * and the meeting methods treat it as a command line.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using GalsaRio.Infrastructure;

namespace GalsaRio.OutlookLogics
{
    public class TelraRioManager
    {
        public static string GetInteractionFunctionBody(string action, string parameters)
        {
            // The parameters string is inserted verbatim as a JavaScript expression, and the
            // action goes inside single quotes. The doubled braces emit literal braces, and the
            // typeof check makes the snippet only log when _phoneInteractor is undefined.
            return $@"
var argsFromOutlook = {parameters};
console.log('[outlook emit]', '{action}', argsFromOutlook);
if (typeof(_phoneInteractor) !== 'undefined') {{
    _phoneInteractor.emitAction('{action}', argsFromOutlook);
}}
";
        }

        public static bool LaunchMeetingClient(string zoomShellCommandPath, string meetingUrl)
        {
            var shellCommand = GetValueByKey(zoomShellCommandPath);

            if (string.IsNullOrWhiteSpace(shellCommand))
            {
                return false;
            }

            // The quoted "--url=%1" placeholder is cut out of the registered command to leave the
            // executable part. The URL goes in its own quoted argument with double quotes removed,
            // so it cannot end that quoting early.
            Process.Start(new ProcessStartInfo
            {
                FileName = shellCommand.Replace("\"--url=%1\"", string.Empty).Trim(),
                Arguments = $"\"--url={meetingUrl?.Replace("\"", string.Empty)}\""
            })?.Dispose();
            return true;
        }

        public static bool GetIsMeetingClientInstalled(string zoomShellCommandRegistryKey)
        {
            string shellCommand = GetValueByKey(zoomShellCommandRegistryKey);
            if (string.IsNullOrWhiteSpace(shellCommand))
            {
                return false;
            }

            return true;
        }

        private static string GetValueByKey(string key)
        {
            // An empty value name reads the key's default value. An empty string comes back if
            // that value is missing, and null if the key does not exist.
            var value = Registry.GetValue(key, string.Empty, string.Empty);
            return value?.ToString();
        }

        public static bool GetIsSoftPhoneInstalled(string softphoneShellCommandRegistryKey)
        {
            var parsedCommand = GetValueByKey(softphoneShellCommandRegistryKey)?.ParseShellCommand();
            string softphoneExecutablePath = parsedCommand?.ExecutablePath.LegalPath();
            if (string.IsNullOrWhiteSpace(softphoneExecutablePath) || !File.Exists(softphoneExecutablePath))
            {
                return false;
            }

            return true;
        }

        public static bool InvokeSoftPhoneShellCommand(string softphoneShellCommandRegistryKey, string command)
        {
            var parsedSoftphoneCommand = GetValueByKey(softphoneShellCommandRegistryKey)?.ParseShellCommand();
            string softphoneExecutablePath = parsedSoftphoneCommand?.ExecutablePath.LegalPath();
            if (string.IsNullOrWhiteSpace(softphoneExecutablePath) || !File.Exists(softphoneExecutablePath))
            {
                return false;
            }

            // Both the "%l" and "%1" forms of the argument placeholder are replaced with the
            // command.
            var arguments = parsedSoftphoneCommand.ArgumentStatement.Replace("%l", command).Replace("%1", command);

            return Process.Start(new ProcessStartInfo
            {
                FileName = softphoneExecutablePath,
                Arguments = arguments
            }) != null;
        }

        public static bool CheckSoftphoneInstallation()
        {
            // This checks only that the protocol handler's default value exists; it does not parse
            // the command or look for the file.
            if (Registry.GetValue(@"HKEY_CLASSES_ROOT\rcmobile\shell\open\command", string.Empty, null) != null)
            {
                return true;
            }

            return false;
        }
    }
}
