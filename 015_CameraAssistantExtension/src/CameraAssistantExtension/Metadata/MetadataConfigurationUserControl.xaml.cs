using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace CameraAssistantExtension.Metadata
{
    /// <summary>
    /// Interaction logic for MetadataConfigurationUserControl.xaml
    /// </summary>
    public partial class MetadataConfigurationUserControl : UserControl
    {
        /// <summary>
        /// These field names match elements named in the XAML. Keep both sides in step when
        /// renaming.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal Grid MainContent;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal Grid Header;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal Telvonex.OptimizerCommon.UI.Wpf.Controls.TextInput SearchBox;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal Grid Table;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal Telvonex.OptimizerCommon.UI.Wpf.Controls.TelvonexDataGrid datagrid;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal DataGridTemplateColumn DeviceNameColumn;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal DataGridTemplateColumn EventDataColumn;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal DataGridTemplateColumn AnalyticsDataColumn;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal DataGridTemplateColumn CapabilitiesColumn;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal DataGridTemplateColumn ConsolidatedColumn;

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
