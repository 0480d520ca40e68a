/*
 * A topmost, screen-centred dialog that shows a text message, with an optional button bar along
 * the bottom that appears only while it holds controls. The constructor records the designer
 * height, and the panel's ControlAdded and ControlRemoved handlers grow the form from that height
 * or restore it. ShowMessage resets the form and then shows it modally. The dialog's owner is
 * either no window or a native window given by its handle.
 */
using System;
using GalsaRio.OutlookLogics;
using GalsaRio.Settings;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace GalsaRio.Forms
{
    public class MessageForm : System.Windows.Forms.Form
    {

        private readonly SettingHub _settings;

        private readonly IntPtr _ownerPointer;

        /// <summary>
        /// Base height that the button handlers add the bar's height to or return to.
        /// </summary>
        private readonly int _formHeight;

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblMessage;

        private System.Windows.Forms.Panel pnlButtons;

        public MessageForm(
            SettingHub settings)
            : this(
                settings, 
                IntPtr.Zero)
        {
        }

        public MessageForm(
            SettingHub settings,
            IntPtr ownerPointer)
        {
            InitializeComponent();
            _settings = settings;
            _ownerPointer = ownerPointer;
            // Read after InitializeComponent so it reflects the designer layout, before any
            // buttons exist.
            _formHeight = Height;

            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ShowIcon = true;

            TopMost = true;
            Icon = _settings.Paths.GetAppIconFilePath().ReadIcon();
            Text = _settings.Branding.brandConfig.appName;
            MessageLabel.Font = new System.Drawing.Font(MessageLabel.Font.FontFamily, 10.0f);

            // These handlers keep the bar's visibility and the form height in step with the bar's
            // contents.
            ButtonsBar.ControlAdded += ButtonPanel_ControlAdded;
            ButtonsBar.ControlRemoved += ButtonPanel_ControlRemoved;

        }

        private void ButtonPanel_ControlAdded(object sender, System.Windows.Forms.ControlEventArgs e)
        {
            ButtonsBar.Visible = true;
            // The height is computed from the base each time, so adding a second button does not
            // grow the form again.
            Height = _formHeight + ButtonsBar.Height;
        }

        private void ButtonPanel_ControlRemoved(object sender, System.Windows.Forms.ControlEventArgs e)
        {
            // Only removing the last control hides the bar and restores the base height.
            if(ButtonsBar.Controls.Count == 0)
            {
                ButtonsBar.Visible = false;
                Height = _formHeight;
            }
        }



        public System.Windows.Forms.Label MessageLabel => lblMessage;
        public System.Windows.Forms.Panel ButtonsBar => pnlButtons;


        public void Reset()
        {
            MessageLabel.Text = "";
            ButtonsBar.Controls.Clear();

        }

        public void ShowMessage(string message)
        {
            // Clears any buttons added earlier, so the message is shown on a fresh form.
            Reset();
            MessageLabel.Text = message;
            ShowDialog();
        }
        public new void ShowDialog()
        {
            // WinForms throws when an already visible form is shown modally, so a repeated call
            // does nothing.
            if (Visible)
            {
                return;
            }
            if (_ownerPointer == IntPtr.Zero)
            {
                base.ShowDialog();
                return;
            }
            // The handle is wrapped so that a window which is not a managed control can own the
            // modal dialog.
            base.ShowDialog(new OwnerWindow { Handle = _ownerPointer });

        }

        /// <summary>
        /// The owner window by its handle, which may belong to a window that is not a managed control.
        /// </summary>
        private class OwnerWindow : IWin32Window
        {
            public IntPtr Handle { get; set; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblMessage = new System.Windows.Forms.Label();
            pnlButtons = new System.Windows.Forms.Panel();
            SuspendLayout();
            lblMessage.Dock = System.Windows.Forms.DockStyle.Top;
            lblMessage.Location = new System.Drawing.Point(0, 0);
            lblMessage.Name = "lblMessage";
            lblMessage.Padding = new System.Windows.Forms.Padding(10);
            lblMessage.Size = new System.Drawing.Size(384, 100);
            lblMessage.TabIndex = 0;
            lblMessage.Text = "Message";
            lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            pnlButtons.BackColor = System.Drawing.SystemColors.ControlLight;
            pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlButtons.Location = new System.Drawing.Point(0, 61);
            pnlButtons.Name = "pnlButtons";
            pnlButtons.Padding = new System.Windows.Forms.Padding(10);
            pnlButtons.Size = new System.Drawing.Size(384, 50);
            pnlButtons.TabIndex = 1;
            pnlButtons.Visible = false;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(384, 111);
            Controls.Add(pnlButtons);
            Controls.Add(lblMessage);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MessageForm";
            Text = "MessageForm";
            ResumeLayout(false);
        }
    }
}
