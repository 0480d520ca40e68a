// Replacement for the ToastNotifications library's Windows 7 representer (not served by any
// registry here): each notification is a small borderless Windows Forms window stacked up from
// the bottom-right corner of the screen.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ToastNotifications.Share;

namespace ToastNotifications.Win7
{
    public class ToastNotificationRepresenter : IToastNotificationRepresenter
    {
        private readonly List<ToastWindow> _windows = new List<ToastWindow>();

        public ToastNotificationRepresenter(string appName)
        {
        }

        public void ShowTwoLines(TwoLinesToastNotificationInfo info)
        {
            ToastWindow window = null;
            try
            {
                window = new ToastWindow(info);
                var area = Screen.PrimaryScreen.WorkingArea;
                var offset = _windows.Sum(x => x.Height + 8);
                window.Location = new Point(area.Right - window.Width - 8, area.Bottom - window.Height - 8 - offset);
                window.FormClosed += (s, e) => _windows.Remove(window);
                _windows.Add(window);
                window.Show();
            }
            catch (Exception ex)
            {
                if (window != null)
                {
                    _windows.Remove(window);
                    window.Dispose();
                }

                info.Failed?.Invoke(this, new ToastFailedEventArgs { ErrorCode = ex });
            }
        }

        public void ShowIncomingCallNotification(IncomingCallNotificationInfo info)
        {
            ShowTwoLines(info);
        }

        public void Dismiss(string tag)
        {
            foreach (var window in _windows.Where(x => x.Info.Tag == tag).ToList())
            {
                window.Close(ToastDismissalReason.ApplicationHidden);
            }
        }

        public void DismissAll()
        {
            foreach (var window in _windows.ToList())
            {
                window.Close(ToastDismissalReason.ApplicationHidden);
            }
        }
    }

    public class ToastWindow : Form
    {
        private readonly Timer _timeout;
        private ToastDismissalReason? _reason = ToastDismissalReason.UserCanceled;

        public ToastWindow(TwoLinesToastNotificationInfo info)
        {
            Info = info;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(320, 72);
            BackColor = ColorTranslator.FromHtml(string.IsNullOrWhiteSpace(info.BackgroundColor) ? "#464646" : info.BackgroundColor);
            ForeColor = Color.White;

            if (File.Exists(info.IconImagePath))
            {
                var image = ".ico".Equals(Path.GetExtension(info.IconImagePath), StringComparison.OrdinalIgnoreCase)
                    ? new Icon(info.IconImagePath, 48, 48).ToBitmap()
                    : Image.FromFile(info.IconImagePath);
                Controls.Add(new PictureBox { Image = image, SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(12, 12, 48, 48) });
            }

            FirstLine = new Label { Text = info.FirstLineText, Bounds = new Rectangle(72, 14, 220, 22), Font = new Font(Font, FontStyle.Bold) };
            SecondLine = new Label { Text = info.SecondLineText, Bounds = new Rectangle(72, 38, 220, 20) };
            var close = new Label { Text = "×", Bounds = new Rectangle(298, 4, 18, 18) };
            close.Click += (s, e) => Close(ToastDismissalReason.UserCanceled);
            Controls.AddRange(new Control[] { FirstLine, SecondLine, close });

            foreach (var control in Controls.Cast<Control>().Where(x => x != close).Concat(new[] { this }))
            {
                control.Click += (s, e) => PerformClick();
            }

            if (info.Timeout > 0)
            {
                _timeout = new Timer { Interval = info.Timeout.Value };
                _timeout.Tick += (s, e) => Close(ToastDismissalReason.TimedOut);
                _timeout.Start();
            }
        }

        public TwoLinesToastNotificationInfo Info { get; }

        public Label FirstLine { get; }

        public Label SecondLine { get; }

        /// <summary>
        /// What a click on the notification does: it reports the default action and closes.
        /// </summary>
        public void PerformClick()
        {
            _reason = null;
            Close();
            Info.Activated?.Invoke(this, new ToastActivatedEventArgs { Arguments = Info.DefaultAction, Tag = Info.Tag });
        }

        public void Close(ToastDismissalReason reason)
        {
            _reason = reason;
            Close();
        }

        protected override bool ShowWithoutActivation => true;

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _timeout?.Dispose();
            base.OnFormClosed(e);
            if (_reason.HasValue)
            {
                Info.Dismissed?.Invoke(this, new ToastDismissedEventArgs { Reason = _reason.Value });
            }
        }
    }
}
