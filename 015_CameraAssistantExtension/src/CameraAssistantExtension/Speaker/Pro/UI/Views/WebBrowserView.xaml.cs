using System.Windows.Controls;
using Telvonex.WebBrowser.Client;

namespace CameraAssistantExtension.Speaker.Pro.UI.Views
{
    /// <summary>
    /// The Audio Manager Pro server's web page, shown when the server node is selected.
    /// </summary>
    internal partial class WebBrowserView : UserControl
    {
        public WebBrowserView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places the WinForms browser in the WPF host; replaces any earlier child.
        /// </summary>
        public void InitWebBrowser(WebBrowserControl webBrowser)
        {
            WebBrowserWinFormsHost.Child = webBrowser;
        }
    }
}
