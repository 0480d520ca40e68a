/*
 * Holds download settings and defines a small, fixed-size update notice window. UpdaterAlerter
 * shows one wrapping message label, a one-pixel divider and a single button that closes the
 * window; callers change the message and button text through its public properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GalsaRio.OutlookLogics.Updater
{
    /// <summary>
    /// The shown code sets no defaults here, so CompareSha256 stays false and FileSize stays zero
    /// until assigned.
    /// </summary>
    public class DownloadFileOptions
    {
        /// <summary>
        /// The url to download
        /// </summary>
        public string UrlToDownload { get; set; }

        /// <summary>
        /// The file size to download
        /// </summary>
        public int FileSize { get; set; }

        /// <summary>
        /// The filename on disk
        /// </summary>
        public string FileNameToSave { get; set; }

        /// <summary>
        /// the checksum of the file to download, used for file checking
        /// </summary>
        public string Sha256 { get; set; }

        /// <summary>
        /// whether to compare the checksum or not
        /// </summary>
        public bool CompareSha256 { get; set; }
    }

    public class UpdaterAlerter : Form
    {
        public UpdaterAlerter()
        {
            InitializeComponent();
        }

        public string SubTitle
        {
            get { return subTitleLabel.Text; }
            set { subTitleLabel.Text = value; }
        }

        public Label SubTitleLabel
        {
            get { return subTitleLabel; }
        }

        public Button MainActionButton
        {
            get { return mainActionButton; }
            set { mainActionButton = value; }
        }

        public string MainActionButtonText
        {
            get { return mainActionButton.Text; }
            set { mainActionButton.Text = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The message label wraps at 555 pixels wide with unlimited height. label6 is a 600 by 1
        /// strip whose text color matches its background, so only the line shows. The button is
        /// anchored to the bottom-right corner with a 65 by 32 minimum size.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdaterAlerter));
            this.subTitleLabel = new Label();
            this.label6 = new Label();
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
            this.subTitleLabel.Size = new Size(417, 19);
            this.subTitleLabel.TabIndex = 0;
            this.subTitleLabel.Text = "You could always check the latest update from Settings -> Version.";
            // 
            // label6
            // 
            this.label6.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.label6.BackColor = Color.FromArgb(226, 226, 226);
            this.label6.Font = new Font("Segoe UI", 10.5F);
            this.label6.ForeColor = Color.FromArgb(226, 226, 226);
            this.label6.Location = new Point(-3, 63);
            this.label6.Name = "label6";
            this.label6.Size = new Size(600, 1);
            this.label6.TabIndex = 1;
            this.label6.Text = "· Bugs fixing";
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
            this.mainActionButton.TabIndex = 4;
            this.mainActionButton.Text = "OK";
            this.mainActionButton.UseVisualStyleBackColor = false;
            this.mainActionButton.Click += new EventHandler(this.mainActionButton_Click);
            // 
            // UpdaterAlerter
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(597, 124);
            this.Controls.Add(this.mainActionButton);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.subTitleLabel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdaterAlerter";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TelraRio for Outlook";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void mainActionButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private IContainer components;
        private Label subTitleLabel;
        private Label label6;
        private Button mainActionButton;
    }
}
