/*
 * Builds the application's file and folder paths from two roots: the app domain's base directory
 * for shipped files, and a per-user roaming folder named after the branded app id for data. Folder
 * getters pass their path to EnsureDirectory before returning it, while file-path getters only
 * combine strings, so callers must handle files that do not exist yet.
 */
using actions;
using GalsaRio.Infrastructure;
using System;
using System.IO;

namespace GalsaRio.Settings.Models
{
    public class PathSettings
    {
        private readonly string _brandAppId;

        /// <summary>
        /// Empty and whitespace-only ids are rejected too, with ArgumentNullException, because the
        /// id is used as a folder name.
        /// </summary>
        public PathSettings(string brandAppId)
        {
            if (string.IsNullOrWhiteSpace(brandAppId)) throw new ArgumentNullException(nameof(brandAppId));
            _brandAppId = brandAppId;
        }

        public string AppRootPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public string AppDataRootPath()
        {
            var appDataRoot = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // For example, the branded appId gives a path ending in "com.telrario.rcoutlook" under
            // the user's roaming folder.
            return Path.Combine(appDataRoot, _brandAppId);
        }

        /// <summary>
        /// params allows nested names, e.g. ("a", "b") gives &lt;roaming&gt;\&lt;appId&gt;\a\b,
        /// since Path.Combine over the array joins them first.
        /// </summary>
        private string GetFolderUnderAppDataRoot(params string[] subFolderNames)
        {
            var folderPath = Path.Combine(AppDataRootPath(), Path.Combine(subFolderNames));
            folderPath.EnsureDirectory();
            return folderPath;
        }

        public string GetSettingsFolder()
        {
            return GetFolderUnderAppDataRoot("settings");
        }

        public string GetLogsFolder()
        {
            return GetFolderUnderAppDataRoot("logs");
        }

        public string GetUpdatePackagesFolder()
        {
            return GetFolderUnderAppDataRoot(Constants.UpdatesFolderName);
        }

        public string GetContactCacheFolder()
        {
            return GetFolderUnderAppDataRoot("contactscache");
        }

        public string GetAvatarsCacheFolder()
        {
            return GetFolderUnderAppDataRoot("avatarscache");
        }

        /// <summary>
        /// Goes through GetSettingsFolder, so the settings directory has been passed to
        /// EnsureDirectory before anything writes app.json there.
        /// </summary>
        public string GetCustomSettingsFilePath()
        {
            return Path.Combine(GetSettingsFolder(), "app.json");
        }

        /// <summary>
        /// Shipped assets resolve next to the binaries, not under app data, and their existence is
        /// not checked.
        /// </summary>
        public string GetAppIconFilePath()
        {
            return Path.Combine(AppRootPath(), "app.ico");
        }

        public string GetRibbonLogoFilePath()
        {
            return Path.Combine(AppRootPath(), "icons", "ribbon_logo.png");
        }

        public string GetSpinnerPath()
        {
            return Path.Combine(AppRootPath(), "icons", "spinner.gif");
        }
    }
}
