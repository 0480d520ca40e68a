/*
 * Checks an update server for a latest.json manifest and derives from it the package download URL
 * and the local save path. CheckUpdates must succeed first, because it stores the parsed manifest
 * in LatestJson, which GetPackageFilePathSaveTo and GetLatestPackageUrl read. IsWithinFolder keeps
 * local paths inside the storage folder, and GetChecksumBuffered hashes a stream with SHA-256 for
 * comparison.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalsaRio.Infrastructure;
using GalsaRio.OutlookLogics.Updater;

namespace GalsaRio.OutlookLogics
{
    public class NewUpdateCheckingOptions
    {
        /// <summary>
        /// The version of the current installed extension version
        /// </summary>
        public string CurrentVersion { get; set; }

        /// <summary>
        /// Brand code
        /// </summary>
        public string BrandCode { get; set; }

        /// <summary>
        /// Server url
        /// </summary>
        public string UpdateServerUrl { get; set; }

        /// <summary>
        /// Where to save the newest package
        /// </summary>
        public string UpdatePackagesStorageFolder { get; set; }
    }

    public class UpdateManager
    {
        public UpdateManager(NewUpdateCheckingOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            this.Options = options;
        }

        public NewUpdateCheckingOptions Options { get; private set; }
        public LatestJson LatestJson { get; private set; }

        /// <summary>
        /// Returns null when no server URL is set, when the downloaded text is blank, or after any
        /// download or parse error is logged; only a non-blank response replaces LatestJson.
        /// </summary>
        public async Task<LatestJson> CheckUpdates()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Options.UpdateServerUrl))
                {
                    Logger.Instance.Info(
                        "CheckUpdates has skipped",
                         "No UpdateInfoFileUrl is specified for brand " + Options.BrandCode
                         );
                    return null;
                }

                var fileContentUrl = GetLatestUpdateFileUrl();

                Logger.Instance.Info("Start to check update for " + Options.BrandCode + " brand", fileContentUrl);
                using (var webClient = new WebClient())
                {
                    // NoCacheNoStore forces a fresh read from the server instead of a cached copy
                    // of the manifest.
                    webClient.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                    var fileContent = await webClient.DownloadStringTaskAsync(new Uri(fileContentUrl));
                    if (!string.IsNullOrWhiteSpace(fileContent))
                    {
                        Logger.Instance.Info("Loaded latest.json", fileContent);
                        LatestJson = JsonConvert.DeserializeObject<LatestJson>(fileContent);
                        return LatestJson;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error("CheckUpdates", ex);
            }

            return null;
        }

        public string GetPackageFilePathSaveTo()
        {
            if (this.LatestJson == null)
            {
                return string.Empty;
            }

            // A version such as "..\x" would resolve outside the storage folder, and the check
            // turns that into an empty result.
            var saveToFolder = Path.Combine(Options.UpdatePackagesStorageFolder, this.LatestJson.Version);
            if (!IsWithinFolder(Options.UpdatePackagesStorageFolder, saveToFolder))
            {
                return string.Empty;
            }

            // Leading slashes are trimmed because Path.Combine would otherwise treat the manifest
            // path as rooted and drop saveToFolder.
            var packageFilePath = Path.Combine(saveToFolder, LatestJson.Path.TrimStart('/', '\\'));
            if (!IsWithinFolder(saveToFolder, packageFilePath))
            {
                return string.Empty;
            }

            // The directory is touched only after both containment checks pass.
            saveToFolder.EnsureDirectory();

            return packageFilePath;
        }

        private static bool IsWithinFolder(string folder, string path)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Both sides become full paths ending in exactly one separator, so folder C:\pkg does
            // not match C:\pkg2\file, while a path equal to the folder counts as inside. Empty
            // input stands for the current directory.
            var folderFullPath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(separators) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase);
        }

        public string GetLatestPackageUrl()
        {
            // This needs LatestJson from a successful CheckUpdates. Slashes are trimmed on both
            // sides of the join, so exactly one separates the server URL and the package path.
            return Options.UpdateServerUrl.TrimEnd('/') + "/" + this.LatestJson.Path.TrimStart('/');
        }

        public string GetLatestUpdateFileUrl()
        {
            return Options.UpdateServerUrl.TrimEnd('/') + "/" + "latest.json".TrimStart('/');
        }

        public static string GetChecksumBuffered(Stream stream)
        {
            using (var bufferedStream = new BufferedStream(stream, 1024 * 32))
            {
                var sha256 = new SHA256Managed();
                byte[] checksum = sha256.ComputeHash(bufferedStream);
                // The result is 64 uppercase hex characters once BitConverter's dashes are
                // removed; disposing the buffer also closes the caller's stream.
                return BitConverter.ToString(checksum).Replace("-", string.Empty);
            }
        }
    }
}
