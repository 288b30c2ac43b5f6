using System.Windows.Controls;

namespace CameraAssistantExtension.Metadata
{
    /// <summary>
    /// Interaction logic for MetadataConfigurationUserControl.xaml
    /// </summary>
    public partial class MetadataConfigurationUserControl : UserControl
    {
        // The named elements (MainContent, Header, SearchBox, Table, datagrid and the five columns)
        // are declared by the XAML.

        /// <summary>
        /// Each control instance gets its own view model.
        /// </summary>
        public MetadataConfigurationUserControl()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model
            // only once it is assigned.
            DataContext = new MetadataConfigurationUserControlViewModel();
        }
    }
}
