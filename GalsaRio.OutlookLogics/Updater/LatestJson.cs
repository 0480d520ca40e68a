using GalsaRio.Infrastructure;

namespace GalsaRio.OutlookLogics.Updater
{
    /// <summary>
    /// The update server's latest.json: the newest release and its package.
    /// </summary>
    public class LatestJson
    {
        public string Version { get; set; }

        /// <summary>
        /// The package's path under the update server url.
        /// </summary>
        public string Path { get; set; }

        public string Sha256 { get; set; }

        public int FileSize { get; set; }

        public string ReleaseNotesMarkdown { get; set; }

        public bool IsNewVersionThan(string version)
        {
            return !string.IsNullOrWhiteSpace(Version) && Version.VersionCompareTo(version ?? "0") > 0;
        }
    }
}
