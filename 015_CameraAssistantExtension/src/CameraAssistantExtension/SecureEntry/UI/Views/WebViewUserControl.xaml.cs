using CameraAssistantExtension.SecureEntry.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Telvonex.WebBrowser.Client;

namespace CameraAssistantExtension.SecureEntry.UI.Views
{

    /// <summary>
    /// Interaction logic for WebViewUserControl.xaml
    /// </summary>
    public partial class WebViewUserControl : UserControl
    {
        public WebViewUserControl()
        {
            InitializeComponent();
            if (this.DataContext is WebViewVM vm)
            {
                // Casting to ensure that the xaml-parser and -compiler actually loads local apps that is not referenced elsewhere in code
            }
        }

        /// <summary>
        /// Puts the Windows Forms browser into the WPF host. A second call replaces the earlier
        /// child.
        /// </summary>
        public void InitWebBrowser(WebBrowserControl webBrowser)
        {
            WebViewWinFormsHost.Child = webBrowser;
        }
    }
}
