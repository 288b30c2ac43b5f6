/*
 * Code-behind for a WPF view that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace CameraAssistantExtension.SecureEntry.Common.UI.Views
{
    internal partial class InfoView : UserControl
    {
        public InfoView()
        {
            InitializeComponent();
        }
    }
}
