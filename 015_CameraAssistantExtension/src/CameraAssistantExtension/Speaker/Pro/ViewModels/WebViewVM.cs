/*
 * Owns an embedded browser view and the browser control shown in it. The control is created on the
 * first LoadPage call and reused afterwards. Each load aborts what the control was doing, pins the
 * given certificate key and then navigates. In the designer the constructor returns early, so
 * WebBrowserView stays null there.
 */
using System.Threading;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.WebBrowser.Client;
using CameraAssistantExtension.Speaker.Pro.UI.Views;

namespace CameraAssistantExtension.Speaker.Pro.ViewModels
{
    internal class WebViewVM
    {
        private WebBrowserControl webBrowserControl;

        public WebViewVM()
        {
            // If in Design mode than return without IO and network component initialisation:
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                return;
            }

            WebBrowserView = new WebBrowserView();
        }

        public WebBrowserView WebBrowserView { get; }

        public void LoadPage(string host, string publicKey)
        {
            webBrowserControl?.Abort();

            InitWebView();
            webBrowserControl.PinServerCertificate(publicKey);
            // A null host is passed on as an empty string.
            webBrowserControl.LoadPage(host ?? string.Empty);
        }

        private void InitWebView()
        {
            // Engine setup runs once; later loads reuse this control.
            if (webBrowserControl != null)
            {
                return;
            }

            string cachePath = Definitions.RootBrowserCache + new XProtectUserService().GetUserClientPath();
            WebBrowserEngine.Init(cachePath);
            webBrowserControl = WebBrowserEngine.CreateNew();
            webBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            webBrowserControl.ZoomLevelPercent = 100;

            string languageCode = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            // The page gets the UI language if it is in the supported list, otherwise "en".
            webBrowserControl.LocalStorage = new System.Collections.Generic.Dictionary<string, string>
            {
                { "language", Definitions.SupportedLanguageCodes.Contains(languageCode) ? languageCode : "en" }
            };

            WebBrowserView.InitWebBrowser(webBrowserControl);
        }
    }
}
