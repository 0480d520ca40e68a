/*
 * Serves update metadata from a temp folder through file URIs. Published writes latest.json there
 * and builds an UpdateManager for version 23.2.23 that stores packages under "updates".
 * CheckUpdates has to finish before the package URL and the save path are read. Download runs
 * DownloadingForm and pumps messages until DownloadCompleted fires. It returns the completion
 * arguments after checking that the bytes were saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using GalsaRio.OutlookLogics;
using GalsaRio.OutlookLogics.Updater;
using GalsaRio.OutlookLogics.Updater.EventHandling;
using Xunit;

namespace GalsaRio.Tests.OutlookLogics
{
    public class UpdaterTests
    {
        /// <summary>
        /// Each test instance gets its own server folder.
        /// </summary>
        private readonly string _server = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        private UpdateManager Published(string version)
        {
            // The "AB" checksum and the size of 2 are never checked in these tests.
            File.WriteAllText(Path.Combine(_server, "latest.json"),
                "{ \"version\": \"" + version + "\", \"path\": \"/packages/setup.msi\", \"sha256\": \"AB\", \"fileSize\": 2, \"releaseNotesMarkdown\": \"* fixes\" }");
            return new UpdateManager(new NewUpdateCheckingOptions
            {
                CurrentVersion = "23.2.23",
                BrandCode = "rc",
                UpdateServerUrl = new Uri(_server).AbsoluteUri + "/",
                UpdatePackagesStorageFolder = Path.Combine(_server, "updates")
            });
        }

        [Fact]
        public void CheckUpdates_ReadsLatestJsonFromTheUpdateUrl()
        {
            var manager = Published("23.10.1");

            var latest = manager.CheckUpdates().Result;

            Assert.Equal("23.10.1", latest.Version);
            Assert.Equal("* fixes", latest.ReleaseNotesMarkdown);
            // 23.10.1 counts as newer than 23.2.23, so versions are not compared as plain ordinal
            // strings, where "23.1" sorts before "23.2".
            Assert.True(latest.IsNewVersionThan(manager.Options.CurrentVersion));
            // An equal version is not newer.
            Assert.False(latest.IsNewVersionThan("23.10.1"));
            Assert.Equal(new Uri(_server).AbsoluteUri + "/packages/setup.msi", manager.GetLatestPackageUrl());
            // The package goes under updates, then the version, then the package path.
            Assert.Equal(Path.Combine(_server, "updates", "23.10.1", "packages/setup.msi"), manager.GetPackageFilePathSaveTo());
        }

        [Fact]
        public void CheckUpdates_GivesNothingWithoutAServerAndNoPathOutsideTheFolder()
        {
            // A blank server URL, or a URL where latest.json is missing, gives null instead of
            // throwing.
            Assert.Null(new UpdateManager(new NewUpdateCheckingOptions { UpdateServerUrl = " " }).CheckUpdates().Result);
            Assert.Null(new UpdateManager(new NewUpdateCheckingOptions { UpdateServerUrl = new Uri(_server).AbsoluteUri + "/missing" }).CheckUpdates().Result);

            // This version would climb two folders up out of "updates" if it were used as a path.
            var manager = Published("../../escape");
            manager.CheckUpdates().Wait();

            // An empty string, not a path, is returned for an escaping version.
            Assert.Equal(string.Empty, manager.GetPackageFilePathSaveTo());
        }

        private DownloadCompletedEventArgs Download(byte[] content, string sha256, int size)
        {
            var package = Path.Combine(_server, "package.bin");
            File.WriteAllBytes(package, content);
            var saveTo = Path.Combine(_server, "saved.bin");
            DownloadCompletedEventArgs completed = null;
            using (var form = new DownloadingForm())
            {
                form.DownloadCompleted += (s, e) => completed = e;
                // The download compares the SHA-256 of the saved file as well as its size.
                form.StartDownloadFile(new DownloadFileOptions { UrlToDownload = new Uri(package).AbsoluteUri, FileNameToSave = saveTo, Sha256 = sha256, FileSize = size, CompareSha256 = true });
                Assert.True(UiPump.WaitFor(() => completed != null));
            }

            Assert.Equal(saveTo, completed.FileSaved);
            // The bytes are saved even when the download ends with an error, so this holds in
            // every case below.
            Assert.Equal(content, File.ReadAllBytes(saveTo));
            return completed;
        }

        [Fact]
        public void Download_IsCompleteOnlyWhenSizeAndChecksumMatch()
        {
            var content = new byte[] { 1, 2, 3 };
            // The checksum is the lowercase hex SHA-256 of the three bytes.
            var sha256 = string.Concat(SHA256.Create().ComputeHash(content).Select(x => x.ToString("x2")));

            Assert.Null(Download(content, sha256, 3).Error);
            Assert.IsType<InvalidDataException>(Download(content, sha256.Replace('a', 'b').Replace('1', '2'), 3).Error);
            // Four bytes are expected here, but the file has three.
            Assert.IsType<InvalidDataException>(Download(content, sha256, 4).Error);
        }
    }
}
