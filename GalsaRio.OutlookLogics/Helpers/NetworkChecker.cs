/*
 * Reports whether the system sees any network connection as available.
 */
using System.Net.NetworkInformation;

namespace GalsaRio.OutlookLogics.Helpers
{
    public static class NetworkChecker
    {
        public static bool IsNetworkAvailable => NetworkInterface.GetIsNetworkAvailable();
    }
}
