/*
 * Lazily builds and caches the settings objects per instance in dependency order: branding first,
 * then paths keyed by its appId, then plugin settings built from both. Creating PluginSettings
 * reads app.json, so the first access to that property does file I/O.
 */
using GalsaRio.Settings.Brandings;
using GalsaRio.Settings.Models;

namespace GalsaRio.Settings
{
    public class SettingHub
    {
        private BrandingModel _branding;

        public BrandingModel Branding
        {
            get { return _branding ?? (_branding = ResourceHub.GetBranding()); }
        }

        private BuildParameters _buildParameters;

        public BuildParameters BuildParameters
        {
            get { return _buildParameters ?? (_buildParameters = ResourceHub.GetBuildParameters()); }
        }

        private PathSettings _paths;

        public PathSettings Paths
        {
            // Throws through the PathSettings constructor if the branding's appId is blank.
            get { return _paths ?? (_paths = new PathSettings(Branding.appId)); }
        }
        private PluginSettings _pluginSettings;

        public PluginSettings PluginSettings
        {
            get { return _pluginSettings ?? (_pluginSettings = new PluginSettings(this.Paths, this.Branding)); }
        }
    }
}
