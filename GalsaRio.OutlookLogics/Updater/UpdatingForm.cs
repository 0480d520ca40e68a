/*
 * Lays out the update prompt: a subtitle, a bold release-note heading, a read-only scrolling notes
 * box and three buttons. The form has no behaviour of its own. Callers set the texts through the
 * string properties and wire the exposed buttons to their handlers.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GalsaRio.OutlookLogics.Updater
{
    /// <summary>
    /// Tells of a new release with its notes, and offers to skip it, cancel or download it.
    /// </summary>
    public class UpdatingForm : Form
    {
        public UpdatingForm()
        {
            InitializeComponent();
        }

        public string SubTitleLabelText
        {
            get { return subTitleLabel.Text; }
            set { subTitleLabel.Text = value; }
        }

        public string ReleaseNoteBlockTitle
        {
            get { return releaseNoteBlockTitleLabel.Text; }
            set { releaseNoteBlockTitleLabel.Text = value; }
        }

        public string ReleaseNotesMarkdown
        {
            get { return releaseNotesTextBox.Text; }
            // The TextBox shows the text exactly as given, without formatting.
            set { releaseNotesTextBox.Text = value; }
        }

        public Button LeftButton
        {
            get { return leftButton; }
        }

        public Button CancelDownloadButton
        {
            get { return cancelDownloadButton; }
        }

        public Button DownloadButton
        {
            get { return downloadButton; }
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
        /// The left button is anchored bottom-left and the other two bottom-right, so each keeps
        /// its edge when the layout changes.
        /// </summary>
        private void InitializeComponent()
        {
            this.subTitleLabel = new Label();
            this.releaseNoteBlockTitleLabel = new Label();
            this.releaseNotesTextBox = new TextBox();
            this.leftButton = new Button();
            this.cancelDownloadButton = new Button();
            this.downloadButton = new Button();
            this.SuspendLayout();
            // 
            // subTitleLabel
            // 
            this.subTitleLabel.AutoSize = true;
            this.subTitleLabel.Font = new Font("Segoe UI", 10.5F);
            this.subTitleLabel.ForeColor = Color.FromArgb(47, 47, 47);
            this.subTitleLabel.Location = new Point(12, 16);
            this.subTitleLabel.MaximumSize = new Size(555, 0);
            this.subTitleLabel.Name = "subTitleLabel";
            this.subTitleLabel.TabIndex = 0;
            // 
            // releaseNoteBlockTitleLabel
            // 
            this.releaseNoteBlockTitleLabel.AutoSize = true;
            this.releaseNoteBlockTitleLabel.Font = new Font("Segoe UI", 10.5F, FontStyle.Bold);
            this.releaseNoteBlockTitleLabel.Location = new Point(12, 48);
            this.releaseNoteBlockTitleLabel.Name = "releaseNoteBlockTitleLabel";
            this.releaseNoteBlockTitleLabel.TabIndex = 1;
            // 
            // releaseNotesTextBox
            // 
            this.releaseNotesTextBox.BackColor = Color.White;
            this.releaseNotesTextBox.BorderStyle = BorderStyle.None;
            this.releaseNotesTextBox.Location = new Point(12, 76);
            this.releaseNotesTextBox.Multiline = true;
            this.releaseNotesTextBox.Name = "releaseNotesTextBox";
            this.releaseNotesTextBox.ReadOnly = true;
            this.releaseNotesTextBox.ScrollBars = ScrollBars.Vertical;
            this.releaseNotesTextBox.Size = new Size(566, 160);
            this.releaseNotesTextBox.TabIndex = 2;
            // 
            // leftButton
            // 
            this.leftButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.leftButton.FlatStyle = FlatStyle.Flat;
            this.leftButton.Location = new Point(12, 250);
            this.leftButton.MinimumSize = new Size(65, 32);
            this.leftButton.Name = "leftButton";
            this.leftButton.Size = new Size(130, 32);
            this.leftButton.TabIndex = 3;
            // 
            // cancelDownloadButton
            // 
            this.cancelDownloadButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cancelDownloadButton.FlatStyle = FlatStyle.Flat;
            this.cancelDownloadButton.Location = new Point(402, 250);
            this.cancelDownloadButton.MinimumSize = new Size(65, 32);
            this.cancelDownloadButton.Name = "cancelDownloadButton";
            this.cancelDownloadButton.Size = new Size(85, 32);
            this.cancelDownloadButton.TabIndex = 4;
            // 
            // downloadButton
            // 
            this.downloadButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.downloadButton.BackColor = Color.FromArgb(6, 132, 189);
            this.downloadButton.Cursor = Cursors.Hand;
            this.downloadButton.FlatStyle = FlatStyle.Flat;
            this.downloadButton.ForeColor = Color.White;
            this.downloadButton.Location = new Point(493, 250);
            this.downloadButton.MinimumSize = new Size(65, 32);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Size = new Size(85, 32);
            this.downloadButton.TabIndex = 5;
            this.downloadButton.UseVisualStyleBackColor = false;
            // 
            // UpdatingForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(590, 294);
            this.Controls.Add(this.downloadButton);
            this.Controls.Add(this.cancelDownloadButton);
            this.Controls.Add(this.leftButton);
            this.Controls.Add(this.releaseNotesTextBox);
            this.Controls.Add(this.releaseNoteBlockTitleLabel);
            this.Controls.Add(this.subTitleLabel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdatingForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private Label subTitleLabel;
        private Label releaseNoteBlockTitleLabel;
        private TextBox releaseNotesTextBox;
        private Button leftButton;
        private Button cancelDownloadButton;
        private Button downloadButton;
    }
}
