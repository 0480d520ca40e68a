/*
 * Carries a command and a protocol, and derives from the protocol the registry path of its shell
 * open command.
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using System.Text.RegularExpressions;
    using GalsaRio.Infrastructure.Interactions;

    public class CallBySoftPhoneCTIPayload : ClientMethodAsyncRequestPayloadBase
    {
        public string Command { get; set; }

        public string Protocol { get; set; }

        public string SoftPhoneShellCommandRegistryKey
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Protocol))
                {
                    // scheme    = "xyz"
                    Match schemeMatch = Regex.Match(Protocol, "^[a-zA-Z0-9]+");
                    // Only the leading run of ASCII letters and digits counts. For example,
                    // "callto:555" gives "callto" and HKEY_CLASSES_ROOT\callto\shell\open\command.
                    // A protocol that starts with any other character, including a space, gives
                    // null.
                    if (schemeMatch.Success)
                    {
                        string scheme = schemeMatch.Value;
                        return $"HKEY_CLASSES_ROOT\\{scheme}\\shell\\open\\command";
                    }
                }

                return null;
            }
        }
    }
}
