/*
 * Branding data for one build: identity, version and environment, plus a nested BrandConfig with
 * names, update settings and the redirect URI. It is filled by a loader or by deserializing
 * brand.json, so the property names double as that file's keys.
 */
namespace GalsaRio.Settings.Models
{
    public class BrandingModel
    {
        public BrandConfig brandConfig { get; set; }
        public string version { get; set; }
        public string buildEnv { get; set; }
        public string appId { get; set; }

        public class BrandConfig
        {
            public string code { get; set; }
            public string name { get; set; }
            public string shortName { get; set; }
            public string appName { get; set; }
            public string shortAppName { get; set; }
            public bool checkUpdate { get; set; }
            public string updateURL { get; set; }
            public string winMeetingRegistryKey { get; set; }
            public string redirectUri { get; set; }
        }
    }
}
