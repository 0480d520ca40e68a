/*
 * Shows the sign-in page in an embedded browser and watches its navigation for the OAuth redirect.
 * Every load-start URL and every failed-load URL goes through HandleOAuthRedirectionResult. When
 * the URL begins with the brand's redirect URI, or outside production builds contains the local
 * dev redirect page, it reads the code query parameter and raises OAuthorizationCompleted. The
 * constructor overrides the designer size and sets the icon and title from branding, and later
 * page titles replace that title.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using GalsaRio.Infrastructure;
using GalsaRio.OutlookLogics;
using GalsaRio.BrowserHost;
using GalsaRio.BrowserHost.EventHandling;
using GalsaRio.Settings;

namespace GalsaRio.Forms
{
    public class LogInForm : Form
    {

        private readonly SettingHub _settings;

        private System.ComponentModel.IContainer components = null;

        public LogInForm(
            SettingHub settings)
        {
            _settings = settings;
            InitializeComponent();

            // These lines run after InitializeComponent and override its values, so the form opens
            // at 700x640.
            ClientSize = new System.Drawing.Size(700, 640);
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ShowIcon = true;
            Icon = _settings.Paths.GetAppIconFilePath().ReadIcon();
            Text = "Sign In - " + _settings.Branding.brandConfig.name;
            TopLevel = true;
            
        }

        public IBrowserController InitializeBrowserControl(IBrowserHost browserHost)
        {
            IBrowserController contentBrowser = browserHost.CreateBrowserControl();
            contentBrowser.Browser.Dock = DockStyle.Fill;
            contentBrowser.Browser.Size = new System.Drawing.Size(400, 400);
            contentBrowser.Browser.Location = new System.Drawing.Point(0, 0);

            contentBrowser.Events.BrowserLoadingError += (o, e) =>
            {
                // A redirect target that fails to load still carries its query, so failed loads
                // are checked as well as load starts.
                HandleOAuthRedirectionResult(e.FailedUrl);
            };

            contentBrowser.Events.BrowserTitleChanged += (o, e) =>
            {
                // BeginInvoke queues the title change onto the form's UI thread without waiting
                // for it.
                BeginInvoke((System.Windows.Forms.MethodInvoker)(() =>
                {
                    this.Text = e.Title;
                }));
            };
            contentBrowser.Events.BrowserLoadingStarted += (o, e) =>
            {
                HandleOAuthRedirectionResult(e.Url);                
            };
            Controls.Add(contentBrowser.Browser);
            return contentBrowser;
            
        }

        private void HandleOAuthRedirectionResult(string url)
        {
            // A prefix match: the redirect URI followed by ?code=abc passes and yields AuthCode
            // abc.
            if (url.StartsWith(_settings.Branding.brandConfig.redirectUri) || IsDevLocalHost(url))
            {
                try
                {
                    // A URL without a code parameter still raises the event, with AuthCode null.
                    NameValueCollection query = url.GetQueryCollection();


                    OnOAuthorizationCompleted(new OAuthorizationCompletedEventArgs()
                    {
                        RedirectUrl = url,
                        AuthCode = query["code"],
                    });
                }
                catch (Exception exception)
                {
                    // Any failure while parsing is logged, and the event is not raised for that
                    // URL.
                    Logger.Instance.Error("HandleOAuthRedirectionResult", exception);
                }
                

            }

        }

        private bool IsDevLocalHost(string url)
        {
            // The local redirect page is accepted only outside production builds, and anywhere in
            // the URL because IndexOf is used.
            return !_settings.PluginSettings.IsProdBuild() && url.IndexOf("http://localhost:8080/redirect.html") > -1;
        }

        public event EventHandler<OAuthorizationCompletedEventArgs> OAuthorizationCompleted;
        /// <summary>
        /// Protected and virtual, so a subclass can change how the event is raised.
        /// </summary>
        protected virtual void OnOAuthorizationCompleted(OAuthorizationCompletedEventArgs args)
        {
            OAuthorizationCompleted?.Invoke(this, args);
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
            SuspendLayout();
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(668, 558);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LogInForm";
            Text = "LogInForm";
            ResumeLayout(false);
        }
    }

    /// <summary>
    /// Carries the code parsed from the redirect together with the full redirect URL.
    /// </summary>
    public class OAuthorizationCompletedEventArgs : EventArgs
    {
        public string AuthCode { get; set; }
        public string RedirectUrl { get; set; }
    }


}
