/*
 * Holds the update windows' texts with English defaults. Each text is a settable property, so a
 * received set can replace them one by one.
 */
namespace GalsaRio.OutlookLogics.Updater.i18n
{
    /// <summary>
    /// Texts of the update windows; the page may send others.
    /// </summary>
    public class UpdaterFormLocalizations
    {
        public string UpdateWindowTitle { get; set; } = "New version available";
        public string UpdateWindowSubTitle { get; set; } = "A new version is ready to download.";
        /// <summary>
        /// {Version} is literal text here; nothing in this class fills it in.
        /// </summary>
        public string ReleaseNoteBlockTitle { get; set; } = "What's new in {Version}";
        public string SkipThisVersion { get; set; } = "Skip this version";
        public string Download { get; set; } = "Download";
        public string Cancel { get; set; } = "Cancel";
        public string Install { get; set; } = "Install";
        public string Ok { get; set; } = "OK";
        public string DownloadFormTitle { get; set; } = "Downloading";
        public string DownloadFormSubTitle { get; set; } = "Downloading the new version...";
        public string DownloadFormSubTitleWhenDownloadCompleted { get; set; } = "The download is complete. Install it now?";
        /// <summary>
        /// {Error} is likewise left for the caller to replace.
        /// </summary>
        public string DownloadErrorTips { get; set; } = "The download failed: {Error}";
        public string MessageAlertWhenSkipVersion { get; set; } = "You could always check the latest update from Settings -> Version.";
    }
}
