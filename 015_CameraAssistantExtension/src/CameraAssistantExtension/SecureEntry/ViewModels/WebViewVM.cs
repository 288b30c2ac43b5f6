/*
 * Loads Secure Entry web pages into one embedded browser, which is created on first use. An
 * authorization is obtained from the server and reused until it nears expiry. Its token and
 * certificate key are applied to the browser before each page load. Errors are shown in message
 * boxes instead of being thrown.
 */
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;
using Telvonex.WebBrowser;
using Telvonex.WebBrowser.Client;
using CameraAssistantExtension.SecureEntry.UI.Views;
using CameraAssistantExtension.Utilities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.LoggerRegistryConfig;
using System;
using Telvonex.ApplicationTracking;
using CameraAssistantExtension.Properties;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace CameraAssistantExtension.SecureEntry.ViewModels
{
    class WebViewVM
    {
        readonly ISecureConnectionClient secureConnectionClient;
        WebBrowserControl webBrowserControl;
        ConnectionInfo connectionInfo;
        /// <summary>
        /// Authorization is renewed when less than this much time remains before expiry.
        /// </summary>
        readonly TimeSpan connectionInfoExpireMargin = TimeSpan.FromMinutes(10);
        public WebViewUserControl WebViewUserControl { get; }

        public WebViewVM()
        {
            // In design mode the client and the control stay null.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            secureConnectionClient = new SecureConnectionClient(OptimizerMessages.SecureEntryAuth);
            WebViewUserControl = new WebViewUserControl();
        }

        [Localizable(false)]
        public async Task LoadPageAsync(string endpoint, CancellationToken ct = default)
        {
            try
            {
                // The browser has to exist before credentials and the certificate can be set on
                // it.
                InitWebView();
                await UpdateConnectionInfoAsync(ct);
                // Only the host part of the address goes into the credentials, which are built
                // from an empty string, the access token and that host.
                string host = new Uri(connectionInfo.Address).Host;
                var credentials = new Credentials(string.Empty, connectionInfo.AccessToken, host);
                webBrowserControl.SetCredentials(credentials);
                webBrowserControl.PinServerCertificate(connectionInfo.PublicCertificateKey);
                // The endpoint is appended with no separator added, so the paths in
                // MenuItemDefinitions begin with "/".
                webBrowserControl.LoadPage(connectionInfo.Address + endpoint);
            }
            catch (CefRelaunchException)
            {
                MessageBox.Show(Resources.WebBrowserRelaunchError);
            }
            catch (SecureConnectionException e) when (e.ErrorType == SecureConnectionError.AccessDeniedError)
            {
                MessageBox.Show("Access denied: " + e.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong: " + ex.Message);
            }
        }

        private void InitWebView()
        {
            if (webBrowserControl == null)
            {
                // Runs once per instance. Engine initialization uses a cache folder made from the
                // root browser cache plus the path returned by GetUserClientPath.
                string cachePath = Definitions.RootBrowserCache + new XProtectUserService().GetUserClientPath();

                WebBrowserEngine.Init(cachePath);
                webBrowserControl = WebBrowserEngine.CreateNew();
                webBrowserControl.Dock = DockStyle.Fill;
                webBrowserControl.ZoomLevelPercent = 100;
                // Hands the browser to the view, which sets it as the child of its WinForms host.
                WebViewUserControl.InitWebBrowser(webBrowserControl);
            }
        }

        private async Task UpdateConnectionInfoAsync(CancellationToken ct)
        {
            // Renews when no authorization exists yet or when expiry is under 10 minutes away,
            // including when it has already expired. With 25 minutes left the current token is
            // reused; with 5 minutes left it is replaced.
            if (connectionInfo == null || connectionInfo.ExpireTimeUtc - DateTime.UtcNow < connectionInfoExpireMargin)
            {
                connectionInfo = await secureConnectionClient.AuthorizeAsync(KnownEndpoint.SecureEntry, ct);
                var tm = connectionInfo.ExpireTimeUtc - DateTime.UtcNow;
                // Logs the remaining time in hours to one decimal, for example 8.0.
                Log.Debug($"Connection info renewed, expires in {tm.TotalHours:0.0} hours");
            }
        }
    }
}
