/*
 * Hosts an embedded browser under a spinner overlay. ShowSpinner loads the spinner image once,
 * falling back to a drawn bitmap, and raises it above the browser. InitializeBrowser has the host
 * create the browser control, adds it through SafeInvoke and wires its events. The first real page
 * load or any load error then hides the spinner and sets IsBrowserLoaded. Context-menu entries and
 * UI texts are localized on request through the I18nHelper.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Security.Policy;
using System.Windows.Forms;
using GalsaRio.BrowserHost;
using GalsaRio.BrowserHost.ContextMenus;
using GalsaRio.BrowserHost.EventHandling;
using GalsaRio.BrowserHost.i18n;
using GalsaRio.Infrastructure;
using GalsaRio.OutlookLogics;
using GalsaRio.OutlookLogics.Helpers;
using GalsaRio.Settings;

namespace GalsaRio.Forms
{
    public class BrowserUserControl : UserControl
    {

        /// <summary>
        /// Supplies the spinner path and the build and debugger flags read each time the context
        /// menu is built.
        /// </summary>
        private readonly SettingHub _settings;

        private readonly I18nHelper _i18nHelper;

        private System.ComponentModel.IContainer components = null;

        private PictureBox picSpinner;

        public BrowserUserControl(
             SettingHub settings
            , I18nHelper i18nHelper
            )
        {
            InitializeComponent();
            _settings = settings;
            _i18nHelper = i18nHelper;
        }


        public void ShowSpinner()
        {
            this.SafeInvoke(() =>
            {
                // The image is loaded only once; later calls just show the existing spinner and
                // raise it.
                if (picSpinner.Image == null)
                {
                    var spinnerPath = _settings.Paths.GetSpinnerPath();
                    picSpinner.Image = GetSpinnerImage(spinnerPath);
                }
                picSpinner.Visible = true;
                // Needed because the browser, added to Controls later, would otherwise cover the
                // spinner.
                picSpinner.BringToFront();
            });
        }

        public void HideSpinner()
        {
            this.SafeInvoke(() =>
            {
                picSpinner.Visible = false;
            });
            
        }


        private static Image GetSpinnerImage(string spinnerPath)
        {
            Image spinnerImage = null;
            // A missing or unreadable file falls back to the drawn image instead of throwing.
            if (System.IO.File.Exists(spinnerPath))
            {
                try
                {
                    spinnerImage = Image.FromFile(spinnerPath);
                }
                catch
                {
                }
            }
            if(spinnerImage == null)
            {
                spinnerImage = DrawLoadingImage($"Loading...");
            }
            return spinnerImage;
        }

        private static Image DrawLoadingImage(string text = "Loading...")
        {
            // A fixed 200x50 bitmap, which the PictureBox centers through its CenterImage mode.
            var bitmap = new Bitmap(200, 50);
            using (var g = Graphics.FromImage(bitmap))
            {
                var format = new System.Drawing.StringFormat()
                {
                    Alignment = System.Drawing.StringAlignment.Center,
                    LineAlignment = System.Drawing.StringAlignment.Center
                };
                var rect = new System.Drawing.RectangleF(0, 0, bitmap.Width, bitmap.Height);
                g.DrawString(text,
                    new System.Drawing.Font("Consolas", 16),
                    System.Drawing.Brushes.Black,
                    rect,
                    format);
            }
            return bitmap;
        }
        public bool IsBrowserInitialized { get; private set; }

        public bool IsBrowserLoaded { get; private set; }

        public IBrowserController BrowserController { get; private set; }

        public virtual IBrowserController InitializeBrowser(IBrowserHost browserHost)
        {
            // Set before the browser is created, so it reads true even if creation then throws.
            IsBrowserInitialized = true;

            IBrowserController contentBrowser = null;
            // contentBrowser is assigned inside the delegate, and the lines after rely on it
            // having run by the time SafeInvoke returns.
            this.SafeInvoke(() =>
            {
                contentBrowser = InitializeBrowserControl(browserHost);
                Controls.Add(contentBrowser.Browser);
                if (picSpinner.Visible)
                {
                    picSpinner.BringToFront();
                }
            });
            BrowserController = contentBrowser;
            return contentBrowser;
        }

        private IBrowserController InitializeBrowserControl(IBrowserHost browserHost)
        {
            var contentBrowser = browserHost.CreateBrowserControl();

            // An initial size only; the control is not docked here.
            contentBrowser.Browser.Size = new Size(415, 379);

            // Every download the page starts asks the user through a dialog.
            contentBrowser.Events.BrowserStartDownloading += (o, e) => { e.ShowDialog = true; };

            InitializeBrowserI18n(contentBrowser);

            contentBrowser.Events.InterProcessExecutionExceptionOccured += (o, e) => Logger.Instance.Error("InterProcessExecutionExceptionOccured", e.Error);

            // Reset for each new browser, so it counts as not loaded until its own events arrive.
            IsBrowserLoaded = false;
            contentBrowser.Events.BrowserLoadingEnd += (o, e) =>
            {
                // Empty and about:blank frame URLs are ignored, so an initial blank load leaves
                // IsBrowserLoaded false and the spinner showing.
                if (!string.IsNullOrWhiteSpace(e.FrameUrl) && e.FrameUrl != "about:blank")
                {
                    IsBrowserLoaded = true;
                    HideSpinner();
                }
            };
            contentBrowser.Events.BrowserLoadingError += (o, e) =>
            {
                // An error also counts as loaded, so the spinner is taken down over a failed page
                // too.
                IsBrowserLoaded = true;
                HideSpinner();
                Logger.Instance.Error("BrowserLoadingError", e.ToJson(Newtonsoft.Json.Formatting.None));
            };


            return contentBrowser;
        }

        protected void InitializeBrowserI18n(IBrowserController contentBrowser)
        {
            contentBrowser.Events.BeforeBrowserContextMenuAdded += (o, e) =>
            {
                var i18nService = _i18nHelper.GetAccessor<BrowserUITextLocalizations>();
                var menus = new List<ContextMenuItem>();
                // The attachDebugger setting is read with false as its default. The debugger entry
                // and the item after it are added when the setting is true or the build is not
                // production.
                if(_settings.PluginSettings.TryGetCustomSetting<bool?>(it=>it.attachDebugger, false).Value || !_settings.PluginSettings.IsProdBuild())
                {
                    menus.Add(new ContextMenuItem(CommandIds.ContextCommand_AttachDebugger, i18nService.Localizations?.AttachDebugger));
                    menus.Add(new ContextMenuItem(true));
                }
                menus.Add(new ContextMenuItem(CommandIds.ContextCommand_Reload, i18nService.Localizations?.Reload));
                menus.Add(new ContextMenuItem(true));
                menus.Add(new ContextMenuItem(CommandIds.ContextCommand_Inspect, i18nService.Localizations?.Inspect));
                // The built list replaces e.Menus, so only these entries are offered.
                e.Menus = menus;
            };

            contentBrowser.Events.GetUITextLocalization += (o, e) =>
            {
                var i18nService = _i18nHelper.GetAccessor<BrowserUITextLocalizations>();
                // The key goes through ToCamelCase before lookup; a null key stays null.
                e.Localization = i18nService.GetString(e.Key?.ToCamelCase());
            };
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
            picSpinner = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)picSpinner).BeginInit();
            SuspendLayout();
            picSpinner.BackColor = Color.Transparent;
            picSpinner.Dock = DockStyle.Fill;
            picSpinner.Location = new Point(0, 0);
            picSpinner.Name = "picSpinner";
            picSpinner.Size = new Size(350, 700);
            picSpinner.SizeMode = PictureBoxSizeMode.CenterImage;
            picSpinner.TabIndex = 0;
            picSpinner.TabStop = false;
            picSpinner.Visible = false;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(picSpinner);
            Name = "BrowserUserControl";
            Size = new Size(350, 700);
            ((System.ComponentModel.ISupportInitialize)picSpinner).EndInit();
            ResumeLayout(false);
        }
    }
}
