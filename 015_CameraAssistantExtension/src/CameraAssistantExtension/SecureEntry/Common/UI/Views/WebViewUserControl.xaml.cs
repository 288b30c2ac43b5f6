/*
 * Hosts a Windows Forms browser control inside a host element declared in this control's XAML; the
 * browser is supplied after construction.
 */
using System.Windows.Controls;
using Telvonex.OptimizerCommon.UI;
using Telvonex.WebBrowser.Client;

namespace CameraAssistantExtension.SecureEntry.Common.UI.Views
{
    public partial class WebViewUserControl : UserControl
    {
        public WebViewUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the host's child, replacing any browser placed there before.
        /// </summary>
        public void InitWebBrowser(WebBrowserControl webBrowser)
        {
            WebViewWinFormsHost.Child = webBrowser;
        }
    }
}
