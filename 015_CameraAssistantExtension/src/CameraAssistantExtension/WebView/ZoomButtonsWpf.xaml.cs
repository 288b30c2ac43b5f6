/*
 * Defines a WPF window whose constructor only loads the layout declared in its XAML markup.
 */
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace CameraAssistantExtension.WebView
{
    /// <summary>
    /// Interaction logic for ZoomButtonsWpf.xaml
    /// </summary>
    public partial class ZoomButtonsWpf : Window
    {
        public ZoomButtonsWpf()
        {
            // Without this call, the window shows no content and its named elements stay null.
            this.InitializeComponent();
        }
    }

}
