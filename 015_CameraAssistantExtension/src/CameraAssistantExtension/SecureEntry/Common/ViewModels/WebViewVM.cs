/*
 * Drives one embedded browser that shows server web pages using the user's access token. LoadPage
 * aborts any load in progress and creates the browser control on first use. Creation initializes
 * the engine, writes theme and language to local storage and places the control in the WPF host.
 * LoadPage then sets credentials and a pinned server certificate and loads the server address plus
 * the endpoint. One second later it raises AuthenticationProblem if the page failed with the
 * certificate-authority error code. The control is kept for later loads, and UpdateCredentials
 * throws until the first LoadPage has created it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.Integration;
using CameraAssistantExtension.SecureEntry.Common.UI.Views;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;
using Telvonex.OptimizerCommon.UI;
using Telvonex.WebBrowser;
using Telvonex.WebBrowser.Client;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SecureEntry.Common.ViewModels
{
    [Localizable(false)]
    internal class WebViewVM
    {
        /// <summary>
        /// Compared with the browser's page error code after a load to detect a rejected server
        /// certificate authority.
        /// </summary>
        private const int CefCertAuthorityInvalid = -202;

        private readonly ThemeHint themeHint;
        private WebBrowserControl webBrowserControl;

        public WebViewVM(ThemeHint themeHint)
        {
            this.themeHint = themeHint;

            // In the designer no user control is created, so WebViewUserControl stays null there.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }

            WebViewUserControl = new WebViewUserControl();
        }

        public event EventHandler AuthenticationProblem;

        public WebViewUserControl WebViewUserControl { get; }

        public void LoadPage(string endpoint, ConnectionInfo connectionInfo)
        {
            webBrowserControl?.Abort();

            // Must come before UpdateCredentials, which throws while the browser control is still
            // null.
            InitWebView(themeHint);

            UpdateCredentials(connectionInfo);

            // Both this host and the credential host come from the same connection address, so
            // they always match.
            webBrowserControl.SetUserCameraAccess(new Uri(connectionInfo.Address).Host);

            webBrowserControl.LoadPage(connectionInfo.Address + endpoint);

            CheckForAuthenticationProblemAsync().Track(Tracker.Instance, "Authentication Problem Check");
        }

        public void UpdateBrowserSettings(ThemeHint themeHint)
        {
            // Does nothing until the browser control exists; InitWebView calls it again once the
            // control has been created.
            if (webBrowserControl != null)
            {
                var userUiLanguageCode = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

                // Only ThemeHint.Dark gives "dark", and any other hint gives "light". The language
                // falls back to "en" when the UI culture's two-letter code is not supported, so a
                // "de-DE" UI culture yields "de" only if "de" is in the supported list.
                webBrowserControl.LocalStorage = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "theme", themeHint == ThemeHint.Dark ? "dark" : "light" },
                    { "language", Definitions.SupportedLanguageCodes.Contains(userUiLanguageCode) ? userUiLanguageCode : "en" },
                };

                webBrowserControl?.ApplyTheme(themeHint == ThemeHint.Dark);
            }
        }

        public void ReloadPage()
        {
            webBrowserControl?.ReloadPage();
        }

        public void UpdateCredentials(ConnectionInfo connectionInfo)
        {
            if (webBrowserControl == null)
            {
                throw new InvalidOperationException("Cannot update credentials before loading a page");
            }

            var host = new Uri(connectionInfo.Address).Host;
            // The user name is left empty, and the access token and the address's host name go
            // into the credentials.
            var credentials = new Credentials(string.Empty, connectionInfo.AccessToken, host);
            webBrowserControl.SetCredentials(credentials);

            // Security options are cleared and the connection's public certificate key is pinned
            // for this browser, so the server is accepted through the pinned key.
            webBrowserControl.SecurityOptions = BrowserSecurityOptions.None;
            webBrowserControl.PinServerCertificate(connectionInfo.PublicCertificateKey);
        }

        private void InitWebView(ThemeHint themeHint)
        {
            if (webBrowserControl == null)
            {
                // The cache path is the root browser cache plus the current user's client path,
                // which keeps one cache per user.
                var browserCache = Definitions.RootBrowserCache + new XProtectUserService().GetUserClientPath();
                WebBrowserEngine.Init(browserCache);

                webBrowserControl = WebBrowserEngine.CreateNew();
                webBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
                webBrowserControl.ZoomLevelPercent = 100;

                UpdateBrowserSettings(themeHint);

                WebViewUserControl.InitWebBrowser(webBrowserControl);
            }
        }

        private async Task CheckForAuthenticationProblemAsync()
        {
            // The check runs once, one second after the load starts, and only the
            // certificate-authority error code raises the event.
            var control = webBrowserControl;
            await Task.Delay(TimeSpan.FromSeconds(1));

            if (control?.CefPageError == CefCertAuthorityInvalid)
            {
                AuthenticationProblem?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
