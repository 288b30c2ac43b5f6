/*
 * Code-behind for a message control that shows a title, a detail text and an icon geometry. The
 * icon can be given directly as a geometry or as an Icons value. Setting the Icons value looks up
 * a geometry named after it in a shared icon dictionary and writes it into the geometry property,
 * so the Icons value wins whenever it is not None.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;

namespace CameraAssistantExtension.SecureEntry.Management.UI.Util
{
    [Localizable(false)]
    public partial class DeviceManagementInfoMessage : UserControl
    {
        public static readonly DependencyProperty ErrorTitleProperty =
            DependencyProperty.Register(nameof(ErrorTitle), typeof(string), typeof(DeviceManagementInfoMessage), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ErrorDetailsTextProperty =
            DependencyProperty.Register(nameof(ErrorDetailsText), typeof(string), typeof(DeviceManagementInfoMessage), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IconPathProperty =
            DependencyProperty.Register(nameof(IconPath), typeof(PathGeometry), typeof(DeviceManagementInfoMessage),
                new FrameworkPropertyMetadata(new PathGeometry()));

        /// <summary>
        /// A change here goes through OnIconChanged, which pushes the resolved geometry into
        /// IconPathProperty so that XAML bound to IconPath shows the icon.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(Icons), typeof(DeviceManagementInfoMessage),
                new FrameworkPropertyMetadata(Icons.None, OnIconChanged));

        public DeviceManagementInfoMessage()
        {
            InitializeComponent();
        }

        public string ErrorTitle
        {
            get => (string)GetValue(ErrorTitleProperty);
            set => SetValue(ErrorTitleProperty, value);
        }

        public string ErrorDetailsText
        {
            get => (string)GetValue(ErrorDetailsTextProperty);
            set => SetValue(ErrorDetailsTextProperty, value);
        }

        public Icons Icon
        {
            get => (Icons)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public PathGeometry IconPath
        {
            get
            {
                Icons icon = (Icons)GetValue(IconProperty);
                bool hasIcon = icon != Icons.None;
                // Whenever an icon is set, this getter re-resolves the geometry from the enum and
                // ignores any geometry stored directly. WPF bindings read the dependency property
                // and do not pass through this getter.
                return hasIcon ? GetPathFromEnum(Icon) : (PathGeometry)GetValue(IconPathProperty);
            }
            set => SetValue(IconPathProperty, value);
        }

        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(IconPathProperty, GetPathFromEnum((Icons)e.NewValue));
        }

        private static PathGeometry GetPathFromEnum(Icons icon)
        {
            // The key is the enum value's name followed by Path, so a value named X looks up
            // XPath. An unknown key or an entry that is not a PathGeometry yields an empty
            // geometry rather than null.
            string iconKey = $"{icon}Path";
            // A fresh dictionary instance is built and initialized on every lookup.
            var icons = new Telvonex.OptimizerCommon.UI.Wpf.ResourceDictionaries.Icons();
            icons.InitializeComponent();
            return icons.Contains(iconKey) ? icons[iconKey] as PathGeometry ?? new PathGeometry() : new PathGeometry();
        }
    }
}
