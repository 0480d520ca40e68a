/*
 * Runs one update download in a small window. StartDownloadFile starts a WebClient, and its
 * progress events move the bar and are raised again as DownloadProgressNotify. Its completion
 * becomes DownloadCompleted, after an optional size and SHA-256 check that can set the error.
 * Callers own the label and buttons through the exposed properties and decide what the main button
 * does through MainActionButtonClicked and its Tag. CancelDownload acts only while the client is
 * busy.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using GalsaRio.OutlookLogics.Updater.EventHandling;

namespace GalsaRio.OutlookLogics.Updater
{
    /// <summary>
    /// Downloads the update package with its progress, and checks its size and SHA-256 when asked
    /// before it reports the download complete.
    /// </summary>
    public class DownloadingForm : Form
    {
        private WebClient _webClient;
        /// <summary>
        /// Kept from StartDownloadFile so the completion handler knows the saved path and the
        /// expected size and hash.
        /// </summary>
        private DownloadFileOptions _options;

        public DownloadingForm()
        {
            InitializeComponent();
        }

        public event EventHandler<DownloadProgressNotifyEventArgs> DownloadProgressNotify;

        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

        public event EventHandler<DownloadCompletedEventArgs> DownloadCancelled;

        /// <summary>
        /// Raised with the main action button as the sender.
        /// </summary>
        public event EventHandler MainActionButtonClicked;

        public Label SubTitleLabel
        {
            get { return subTitleLabel; }
        }

        public Button BottomCancelButton
        {
            get { return bottomCancelButton; }
        }

        public object MainActionButtonTag
        {
            get { return mainActionButton.Tag; }
            set { mainActionButton.Tag = value; }
        }

        public string MainActionButtonText
        {
            get { return mainActionButton.Text; }
            set { mainActionButton.Text = value; }
        }

        public void StartDownloadFile(DownloadFileOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
            _webClient = new WebClient();
            _webClient.DownloadProgressChanged += (s, e) =>
            {
                // Clamped to 0..100 because setting a ProgressBar value outside its range throws.
                progressBar.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
                DownloadProgressNotify?.Invoke(this, new DownloadProgressNotifyEventArgs
                {
                    BytesReceived = e.BytesReceived,
                    TotalBytesToReceive = e.TotalBytesToReceive,
                    ProgressPercentage = e.ProgressPercentage
                });
            };
            _webClient.DownloadFileCompleted += WebClient_DownloadFileCompleted;
            // Returns at once; the result arrives in WebClient_DownloadFileCompleted.
            _webClient.DownloadFileAsync(new Uri(options.UrlToDownload), options.FileNameToSave);
        }

        private void WebClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var args = new DownloadCompletedEventArgs { Error = e.Error, Cancelled = e.Cancelled, FileSaved = _options.FileNameToSave };
            // A cancelled download raises DownloadCancelled and then still raises
            // DownloadCompleted with Cancelled set, so handlers of both see it.
            if (args.Cancelled)
            {
                DownloadCancelled?.Invoke(this, args);
            }
            else if (args.Error == null && _options.CompareSha256)
            {
                // The check runs only after a successful transfer. Its result replaces the null
                // error, so a bad file reaches subscribers as an ordinary failure.
                args.Error = CheckDownloadedFile();
            }

            _webClient.Dispose();
            DownloadCompleted?.Invoke(this, args);
        }

        private Exception CheckDownloadedFile()
        {
            var file = new FileInfo(_options.FileNameToSave);
            // Size is checked before hashing, so a short file fails cheaply: 10240 bytes against
            // an expected 10241 returns the size error without reading the content.
            if (file.Length != _options.FileSize)
            {
                return new InvalidDataException($"The downloaded file has {file.Length} bytes, not {_options.FileSize}.");
            }

            var checksum = UpdateManager.GetChecksumBuffered(file.OpenRead());
            // The expected hash is trimmed and compared without case, so an uppercase or
            // space-padded hex digest still matches. A null expected hash never matches.
            if (!checksum.Equals(_options.Sha256?.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return new InvalidDataException("The downloaded file's SHA-256 does not match.");
            }

            return null;
        }

        public void CancelDownload()
        {
            // Does nothing before a download starts or after it ends.
            if (_webClient != null && _webClient.IsBusy)
            {
                _webClient.CancelAsync();
            }
        }

        public void UseDefaultDownloadCompleteUI()
        {
            // Shows the finished state: a full bar and the button that closes the form.
            progressBar.Value = 100;
            bottomCancelButton.Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.subTitleLabel = new Label();
            this.progressBar = new ProgressBar();
            this.bottomCancelButton = new Button();
            this.mainActionButton = new Button();
            this.SuspendLayout();
            // 
            // subTitleLabel
            // 
            this.subTitleLabel.AutoSize = true;
            this.subTitleLabel.Font = new Font("Segoe UI", 10.5F);
            this.subTitleLabel.ForeColor = Color.FromArgb(47, 47, 47);
            this.subTitleLabel.Location = new Point(12, 21);
            this.subTitleLabel.MaximumSize = new Size(555, 0);
            this.subTitleLabel.Name = "subTitleLabel";
            this.subTitleLabel.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(12, 52);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(566, 12);
            this.progressBar.TabIndex = 1;
            // 
            // bottomCancelButton
            // 
            this.bottomCancelButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.bottomCancelButton.FlatStyle = FlatStyle.Flat;
            this.bottomCancelButton.Location = new Point(402, 78);
            this.bottomCancelButton.MinimumSize = new Size(65, 32);
            this.bottomCancelButton.Name = "bottomCancelButton";
            this.bottomCancelButton.Size = new Size(85, 32);
            this.bottomCancelButton.TabIndex = 2;
            this.bottomCancelButton.Visible = false;
            this.bottomCancelButton.Click += (s, e) => this.Close();
            // 
            // mainActionButton
            // 
            this.mainActionButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.mainActionButton.BackColor = Color.FromArgb(6, 132, 189);
            this.mainActionButton.Cursor = Cursors.Hand;
            this.mainActionButton.FlatStyle = FlatStyle.Flat;
            this.mainActionButton.ForeColor = Color.White;
            this.mainActionButton.Location = new Point(493, 78);
            this.mainActionButton.MinimumSize = new Size(65, 32);
            this.mainActionButton.Name = "mainActionButton";
            this.mainActionButton.Size = new Size(85, 32);
            this.mainActionButton.TabIndex = 3;
            this.mainActionButton.UseVisualStyleBackColor = false;
            this.mainActionButton.Click += (s, e) => MainActionButtonClicked?.Invoke(s, e);
            // 
            // DownloadingForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(590, 124);
            this.Controls.Add(this.mainActionButton);
            this.Controls.Add(this.bottomCancelButton);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.subTitleLabel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadingForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private Label subTitleLabel;
        private ProgressBar progressBar;
        private Button bottomCancelButton;
        private Button mainActionButton;
    }
}
