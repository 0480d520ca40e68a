/*
 * Supplies one brand's fixed build switches and branding values in code, overriding the
 * null-returning base loader that ResourceHub creates on each call.
 */
using GalsaRio.Settings.Models;

namespace GalsaRio.Settings.Brandings
{
    public class BrandingLoader : IBrandingLoader
    {
        /// <summary>
        /// IsBranded true makes ResourceHub read embedded files from Brandings.Resources rather
        /// than Resources.default.
        /// </summary>
        public override BuildParameters GetBuildParameters()
        {
            return new BuildParameters
            {
                ConfigurationName = "Release",
                PriorAssemblyName = "PelleLin",
                IsBranded = true
            };
        }
        /// <summary>
        /// Always returns a populated model, so ResourceHub's brand.json fallback is not reached;
        /// buildEnv "prod" makes IsProdBuild true, and appId becomes the app-data folder name.
        /// </summary>
        public override BrandingModel Load()
        {
            return new BrandingModel
            {
                brandConfig = new BrandingModel.BrandConfig
                {
                    code = "rc",
                    name = "TelraRio",
                    shortName = "TelraRio",
                    appName = "TelraRio for Outlook",
                    shortAppName = "PelleLin",
                    checkUpdate = true,
                    updateURL = "https://apps.vendor.example/outlook_releases/rc",
                    winMeetingRegistryKey = "HKEY_CLASSES_ROOT\\zoomrc\\shell\\open\\command",
                    redirectUri = "rcoutlookcti://redirect"
                },
                appId = "com.telrario.rcoutlook",
                version = "23.2.23",
                buildEnv = "prod"
            };
        }
    }
}
