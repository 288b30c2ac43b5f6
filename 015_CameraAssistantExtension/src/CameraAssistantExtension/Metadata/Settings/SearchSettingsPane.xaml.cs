/*
 * Code-behind for the search settings pane. It builds the XAML tree and then sets a new
 * SearchSettingsPaneViewModel as DataContext. The fields give code access to four
 * ToggleSwitchButtons (forensic, vehicle, container and zone speed). Each toggle is followed by
 * check boxes for the features of its category. When one of these controls is passed as the
 * parameter of the view model's save command, the command reports the control's Name and
 * IsChecked. The toggles are reported as category events and the check boxes as feature events.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig;
using Telvonex.OptimizerCommon.UI.Wpf.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace CameraAssistantExtension.Metadata.Settings
{
    /// <summary>
    /// Interaction logic for SearchSettingsPane.xaml
    /// </summary>
    public partial class SearchSettingsPane : UserControl
    {
        /// <summary>
        /// Category switch for forensic search; the eleven ForensicSearch check boxes that follow
        /// are its features.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal ToggleSwitchButton ForensicSearch;

        /// <summary>
        /// Feature check boxes go to tracking as "Search Feature Toggled", while category toggles
        /// go as "Search Category Toggled".
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchRegion;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchDirection;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchObjectType;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchSpeed;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchLicensePlate;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchVehicleColor;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchUpperBodyClothingColor;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchLowerBodyClothingColor;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchTimeOfDay;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchMinimumSceneTime;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ForensicSearchSwayingObjectAmount;

        /// <summary>
        /// Category switch for vehicle search; the eight VehicleSearch check boxes that follow are
        /// its features.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal ToggleSwitchButton VehicleSearch;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox VehicleSearchLicensePlate;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox VehicleSearchRegionOfOrigin;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox VehicleSearchCountry;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox VehicleSearchColor;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox VehicleSearchDirection;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox VehicleSearchVehicleType;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox VehicleSearchBrand;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox VehicleSearchModel;

        /// <summary>
        /// Category switch for container search; the seven ContainerSearch check boxes that follow
        /// are its features.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal ToggleSwitchButton ContainerSearch;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ContainerSearchContainerCode;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ContainerSearchContainerOwner;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ContainerSearchContainerOwnerCode;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ContainerSearchContainerSize;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ContainerSearchContainerSizeCode;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ContainerSearchContainerOrigin;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ContainerSearchContainerValidation;

        /// <summary>
        /// Category switch for zone speed search; the three ZoneSpeedSearch check boxes that follow
        /// are its features.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal ToggleSwitchButton ZoneSpeedSearch;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ZoneSpeedSearchMaxSpeed;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ZoneSpeedSearchObjectType;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")] // Used in XAML
        internal TelvonexCheckBox ZoneSpeedSearchZoneName;

        /// <summary>
        /// InitializeComponent runs first so the element tree exists before DataContext is set.
        /// Bindings then resolve against the view model, whose constructor loads the stored
        /// configuration unless the pane is in design mode.
        /// </summary>
        public SearchSettingsPane()
        {
            InitializeComponent();
            DataContext = new SearchSettingsPaneViewModel();
        }
    }
}
