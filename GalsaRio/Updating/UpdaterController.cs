/*
 * Runs the update flow after a version check. The UpdateManager supplies the latest release info,
 * and a notification window offers three choices. Skip adds that version to the skipped list in
 * plugin settings, and Cancel closes the window. Download opens a download window that forwards
 * progress and deletes partial files on cancel or error. Once the download finishes, the main
 * button turns into Install, which launches the saved package. _currentStepForm holds whichever
 * window is current, so asking for the popup again brings that window back instead of opening a
 * second one.
 */
namespace GalsaRio.Updating
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using GalsaRio.OutlookLogics;
    using GalsaRio.OutlookLogics.Helpers;
    using GalsaRio.OutlookLogics.Updater;
    using GalsaRio.OutlookLogics.Updater.EventHandling;
    using GalsaRio.OutlookLogics.Updater.i18n;
    using GalsaRio.Settings;
    using Infrastructure;

    /// <summary>
    /// Drives the update notification and download windows once the update server responded.
    /// </summary>
    public class UpdaterController
    {
        /// <summary>
        /// Tag values that tell the download window's main button apart. The click handler reads
        /// the button's Tag to choose between cancelling and installing.
        /// </summary>
        public const string TagForInstall = "Install";

        public const string TagForCancel = "Cancel";

        /// <summary>
        /// Set to the notification window first, then replaced by the download window once Download
        /// is clicked.
        /// </summary>
        private Form _currentStepForm = null;

        private readonly SettingHub _settings;
        private readonly I18nAccessor<UpdaterFormLocalizations> _i18nAccessor;
        private readonly UpdateManager _updateManager;

        public UpdateManager UpdateManager => _updateManager;

        public UpdaterController(SettingHub settings, I18nAccessor<UpdaterFormLocalizations> i18nAccessor, NewUpdateCheckingOptions options)
        {
            _settings = settings;
            _updateManager = new UpdateManager(options);
            _i18nAccessor = i18nAccessor;
        }

        public event EventHandler<DownloadProgressNotifyEventArgs> DownloadProgressNotify;

        public event EventHandler<List<string>> OnSkipThisVersion;

        public async Task<bool> CheckUpdates()
        {
            await _updateManager.CheckUpdates();

            // Reads LatestJson, so the result reflects the check just awaited.
            return IsNewVersionApplicable();
        }

        public bool IsNewVersionApplicable()
        {
            // Returns false when no release info has been fetched yet.
            return _updateManager.LatestJson != null && _updateManager.LatestJson.IsNewVersionThan(_updateManager.Options.CurrentVersion);
        }

        public bool IsVersionSkipped(string version)
        {
            // Missing setting falls back to an empty list, so any version counts as not skipped.
            var skippedVersions = _settings.PluginSettings.TryGetCustomSetting(x => x.skippedVersions, new List<string>());
            return skippedVersions.Contains(version);
        }

        public void ShowNewReleaseNotificationPopup()
        {
            // Captured when the popup opens. The download handler later uses it for the version's
            // hash and size.
            var updateInfo = _updateManager.LatestJson;

            // A live window, whether notification or download, is restored and focused and nothing
            // new is built.
            if (_currentStepForm != null && !_currentStepForm.IsDisposed)
            {
                _currentStepForm.Show();
                _currentStepForm.Activate();
                _currentStepForm.BringToFront();
                _currentStepForm.WindowState = FormWindowState.Normal;
                return;
            }

            var form = new UpdatingForm();

            form.Icon = _settings.Paths.GetAppIconFilePath().ReadIcon();

            form.Text = _i18nAccessor.Localizations.UpdateWindowTitle;

            form.ReleaseNoteBlockTitle = _i18nAccessor.Format(it => it.ReleaseNoteBlockTitle,
                new {Version = updateInfo.Version});

            form.SubTitleLabelText = _i18nAccessor.Localizations.UpdateWindowSubTitle;

            form.ReleaseNotesMarkdown = updateInfo.ReleaseNotesMarkdown;

            form.LeftButton.Text = _i18nAccessor.Localizations.SkipThisVersion;

            // hook-up the click event handler
            form.LeftButton.Click += (o, e) =>
            {
                var versions = _settings.PluginSettings.TryGetCustomSetting(x => x.skippedVersions, new List<string>());
                // Reads the version at click time. Null or blank values are dropped by the filter
                // below.
                versions.Add(_updateManager.LatestJson?.Version);
                // Saved list is cleaned, sorted and de-duplicated; ["1.2.0"] plus "1.1.0" is
                // stored as ["1.1.0","1.2.0"].
                _settings.PluginSettings.UpdateCustomSettings(new { skippedVersions = versions.Where(x => !string.IsNullOrWhiteSpace(x)).OrderBy(x => x).Distinct().ToList() });

                form.Close();

                // Subscribers get the list before filtering, which may still hold a null or
                // repeated entry.
                OnSkipThisVersion?.Invoke(this, versions);
            };

            form.CancelDownloadButton.Text = _i18nAccessor.Localizations.Cancel;
            // hook-up the click event handler
            form.CancelDownloadButton.Click += (o, e) =>
            {
                form.Close();
            };

            form.DownloadButton.Text = _i18nAccessor.Localizations.Download;
            // hook-up the click event handler
            form.DownloadButton.Click += (o, e) =>
            {
                // The notification window closes before the download starts. _currentStepForm
                // points at the new window further down.
                form.Close();

                var downloadingForm = new DownloadingForm();
                downloadingForm.Icon = _settings.Paths.GetAppIconFilePath().ReadIcon();

                downloadingForm.DownloadCancelled += (_, e1) =>
                {
                    // A cancelled download leaves a partial file at FileSaved; it is deleted here.
                    CleanUpIncompleteDownloadFile(e1.FileSaved);
                };

                downloadingForm.MainActionButtonTag = TagForCancel;
                downloadingForm.MainActionButtonText = _i18nAccessor.Localizations.Cancel;

                downloadingForm.Text = _i18nAccessor.Localizations.DownloadFormTitle;

                downloadingForm.SubTitleLabel.Text = _i18nAccessor.Localizations.DownloadFormSubTitle;

                downloadingForm.DownloadProgressNotify += (s, e1) =>
                {
                    // Progress is re-raised with the download window as sender, not this
                    // controller.
                    DownloadProgressNotify?.Invoke(s, e1);
                };

                downloadingForm.DownloadCompleted += (_, e1) =>
                {
                    if (e1.Error == null && !e1.Cancelled)
                    {
                        // Success switches the window to its finished state through SafeInvoke,
                        // then retags the main button so the next click installs.
                        downloadingForm.SafeInvoke(() =>
                        {
                            downloadingForm.UseDefaultDownloadCompleteUI();

                            downloadingForm.MainActionButtonTag = TagForInstall;
                            downloadingForm.MainActionButtonText = _i18nAccessor.Localizations.Install;

                            downloadingForm.BottomCancelButton.Text = _i18nAccessor.Localizations.Cancel;
                            
                            downloadingForm.SubTitleLabel.Text = _i18nAccessor.Localizations.DownloadFormSubTitleWhenDownloadCompleted;
                        });
                    }
                    else if (e1.Error != null && !e1.Cancelled)
                    {
                        // Shows the inner exception's message when there is one, since that is
                        // usually the specific cause.
                        if (MessageBox.Show(downloadingForm, _i18nAccessor.Format(it => it.DownloadErrorTips, new
                        {
                            Error = e1.Error.InnerException != null ? e1.Error.InnerException.Message : e1.Error.Message
                        }), downloadingForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error) == DialogResult.OK)
                        {
                            downloadingForm.Close();
                        }

                        // Runs after the message box is dismissed, removing whatever part of the
                        // file was saved.
                        CleanUpIncompleteDownloadFile(e1.FileSaved);
                    }
                    else
                    {
                        downloadingForm.Close();
                    }
                };

                downloadingForm.MainActionButtonClicked += (sender, _1) =>
                {
                    var tag = (sender as Button)?.Tag as string;
                    // A missing or unknown-null tag is treated like Cancel, stopping the download.
                    if (tag == null || tag == TagForCancel)
                    {
                        downloadingForm.CancelDownload();
                        downloadingForm?.Close();
                    }
                    else if (tag == TagForInstall)
                    {
                        downloadingForm.Close();
                        // Same path the download was saved to, since both come from
                        // GetPackageFilePathSaveTo.
                        RestartOutlookAndInstallPackage(_updateManager.GetPackageFilePathSaveTo());
                    }
                };

                _currentStepForm = downloadingForm;
                downloadingForm.Show();

                // start downloading
                var downloadFromUrl = _updateManager.GetLatestPackageUrl();
                var downloadToLocalFile = _updateManager.GetPackageFilePathSaveTo();
                Logger.Instance.Info($"Updater is trying to download the package from {downloadFromUrl} to {downloadToLocalFile}...");

                // With CompareSha256 set, the download window is asked to check the file against
                // the release's Sha256 and expected size.
                downloadingForm.StartDownloadFile(new DownloadFileOptions
                {
                    Sha256 = updateInfo.Sha256,
                    FileSize = updateInfo.FileSize,
                    CompareSha256 = true,
                    FileNameToSave = downloadToLocalFile,
                    UrlToDownload = downloadFromUrl
                });
            };

            _currentStepForm = form;
            form.Show();
        }

        private void CleanUpIncompleteDownloadFile(string fileToSave)
        {
            // Blank paths and files that were never created are skipped, so cleanup can run after
            // any failure.
            if (!string.IsNullOrWhiteSpace(fileToSave) && File.Exists(fileToSave))
            {
                File.Delete(fileToSave);
            }
        }

        private void RestartOutlookAndInstallPackage(string packageFilePath)
        {
            // Opens the package with its associated program via the shell.
            Process.Start(packageFilePath);
        }
    }
}
