/*
 * Shared names for registry keys and values, upper-case property names, folder and executable
 * names, plus helpers that derive per-brand executable names and the install-parameters registry
 * path.
 */
using System;

namespace actions
{
    public class Constants
    {
        public const string RCOfficeIMAppId = "com.telrario.officeim";
        public const string x64 = "x64";
        public const string x86 = "x86";

        public const string OutlookRunning = "OUTLOOKRUNNING";
        public const string OutlookRunningFlag = "1";
        public const string IsBuildArch64 = "ISBUILDARCH64";
        public const string BrandCode = "BRANDCODE";
        public const string BrandAppId = "BRANDAPPID";
        public const string ShortProductName = "SHORTPRODUCTNAME";
        public const string SuppressCustomAction = "SUPPRESSCUSTOMACTION";
        public const string CurrentDirectory = "CURRENTDIRECTORY";
        public const string ProductVersion = "ProductVersion";
        public const string locProductName = "locProductName";

        /// <summary>
        /// RCIMKey is a subkey of IMProvidersKey; ContactCardBinder opens both under the current
        /// user, where DefaultIMApp names the active provider and RCIM is this provider's own name.
        /// </summary>
        public const string IMProvidersKey = @"Software\IM Providers";
        public const string DefaultIMApp = "DefaultIMApp";
        public const string PreviousDefaultIMApp = "PreviousDefaultIMApp";
        public const string RCIM = "RCIM";
        public const string RCIMKey = @"Software\IM Providers\RCIM";
        public const string Brands = "Brands";
        public const string DefaultBrand = "DefaultBrand";
        public const string UpAndRunning = "UpAndRunning";
        public const string ProcessId = "ProcessId";
        /// <summary>
        /// Static rather than const because a TimeSpan cannot be a compile-time constant; as a
        /// writable field, any code can change it for the whole process.
        /// </summary>
        public static TimeSpan ContactRefreshInterval = TimeSpan.FromHours(2);

        public const string InstallParameters_CheckUpdate = "CheckUpdate";
        /// <summary>
        /// Folder under the per-user app-data root, used by PathSettings.GetUpdatePackagesFolder.
        /// </summary>
        public const string UpdatesFolderName = "updates";
        public const string OutlookExecutableName = "OUTLOOK.exe";
        public const string IMHostExecutableName = "AddIn.ContactCardHost.exe";

        /// <summary>
        /// For example, prior name "PelleLin" with 64-bit Outlook gives
        /// "PelleLin.BrowserSubProcess-x64.exe".
        /// </summary>
        public static string GetSubProcessExecutableNameByPriorAssemblyName(string priorAssemblyName, bool isX64Outlook)
        {
            var x64Extension = isX64Outlook ? "-x64" : "-x86";
            return $"{priorAssemblyName}.BrowserSubProcess{x64Extension}.exe";
        }

        public const bool UseChromiumFx = true;

        /// <summary>
        /// E.g. "PelleLin" gives "PelleLin.Notification.Host.exe", with no architecture suffix,
        /// unlike the browser subprocess name.
        /// </summary>
        public static string GetNotificationExecutableNameByPriorAssemblyName(string priorAssemblyName)
        {
            return $"{priorAssemblyName}.Notification.Host.exe";
        }

        /// <summary>
        /// For example, short name "PelleLin" gives "Software\PelleLin\InstallParameters".
        /// </summary>
        public static string GetInstallParametersRegistryKey(string shortAppName)
        {
            return $@"Software\{shortAppName}\InstallParameters";
        }
    }
}
