/*
 * Code-behind for a tab user control whose constructor just loads the elements declared in its
 * XAML markup.
 */
namespace CameraAssistantExtension.SecureEntry.Management.UI.Views.DeviceManagement
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for DiscoveryTab.xaml
    /// </summary>
    public partial class DiscoveryTab : UserControl
    {
        public DiscoveryTab()
        {
            // Builds the XAML-defined content; without this call the tab would show nothing.
            this.InitializeComponent();
        }
    }
}
