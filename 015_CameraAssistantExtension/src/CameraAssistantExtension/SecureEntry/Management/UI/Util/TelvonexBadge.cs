namespace CameraAssistantExtension.SecureEntry.Management.UI.Util
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
    using Telvonex.OptimizerCommon.UI.Wpf.ResourceDictionaries;
    using System.ComponentModel;
    using Icons = Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties.Icons;

    /// <summary>
    /// Badge with a <see cref="Text"/> and a <see cref="PathGeometry"/> <see cref="Icon"/> and with a <see cref="BadgeColors"/> <see cref="Accent"/>
    /// <para>Use <see cref="Icons"/> to choose from a list of pre made icons to use instead of a <see cref="PathGeometry"/></para>
    /// </summary>
    [Localizable(false)]
    public class TelvonexBadge : ContentControl
    {
        public static readonly DependencyProperty AccentProperty =
            DependencyProperty.Register(nameof(Accent), typeof(BadgeColors), typeof(TelvonexBadge),
                new FrameworkPropertyMetadata(BadgeColors.None));

        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register(nameof(IconSize), typeof(int), typeof(TelvonexBadge),
                new FrameworkPropertyMetadata(18));

        /// <summary>
        /// The default is an empty geometry, so with no Icon and no IconPath the badge draws
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty IconPathProperty =
            DependencyProperty.Register(nameof(IconPath), typeof(PathGeometry), typeof(TelvonexBadge),
                new FrameworkPropertyMetadata(new PathGeometry()));

        /// <summary>
        /// Setting Icon overwrites IconPath through OnIconChanged, so a chosen Icon wins over a
        /// custom path.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(Icons), typeof(TelvonexBadge),
                new FrameworkPropertyMetadata(Icons.None, OnIconChanged));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(TelvonexBadge));

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(TelvonexBadge));

        static TelvonexBadge()
        {
            // Points the default style key at this type so the theme's TelvonexBadge template is
            // applied instead of the plain ContentControl one.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TelvonexBadge),
                new FrameworkPropertyMetadata(typeof(TelvonexBadge)));
        }

        /// <summary>
        /// <see cref="BadgeColors"/> for background color and text color
        /// </summary>
        public BadgeColors Accent
        {
            get => (BadgeColors)GetValue(AccentProperty);
            set => SetValue(AccentProperty, value);
        }

        /// <summary>
        /// <see cref="Icons"/> to choose from a set of premade icons
        /// </summary>
        public Icons Icon
        {
            get => (Icons)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// Integer that decides the size of the <see cref="PathGeometry"/> <see cref="Icon"/>
        /// </summary>
        public int IconSize
        {
            get => (int)GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        /// <summary>
        /// <see cref="PathGeometry"/> to give an icon, use <see cref="Icons"/> for premade icons instead
        /// </summary>
        public PathGeometry IconPath
        {
            // Any Icon other than None is looked up again on each read, so a stored custom path is
            // ignored while an Icon is set.
            get => Icon is Icons.None ? (PathGeometry)GetValue(IconPathProperty) : GetPathFromEnum(Icon);
            set => SetValue(IconPathProperty, value);
        }

        /// <summary>
        /// Boolean, when true the <see cref="TelvonexBadge"/> is shown as busy
        /// </summary>
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// <see cref="string"/> text to write in the <see cref="TelvonexBadge"/>
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Function to react and handle <see cref="Icon"/> when it changes value
        /// </summary>
        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the stored IconPath in step with Icon; setting Icon back to None stores
            // whatever the lookup returns for "NonePath", or an empty geometry.
            d.SetValue(IconPathProperty, GetPathFromEnum((Icons)e.NewValue));
        }

        /// <summary>
        /// Gets the <see cref="PathGeometry"/> from <see cref="Icons"/> based on their name
        /// <para>Returns an empty <see cref="PathGeometry"/> if the dictionary doesn't contain the icon name + "Path"</para>
        /// </summary>
        private static PathGeometry GetPathFromEnum(Icons icon)
        {
            // The resource key is the enum name plus "Path". For example, an icon named Camera is
            // looked up as "CameraPath".
            string iconName = icon + "Path";
            // A new dictionary instance is built and initialized on every lookup, so each call
            // pays the full load cost.
            var icons = new Telvonex.OptimizerCommon.UI.Wpf.ResourceDictionaries.Icons();
            icons.InitializeComponent();
            // A missing key or an entry that is not a PathGeometry both give an empty geometry, so
            // this never returns null.
            return icons.Contains(iconName) ? icons[iconName] as PathGeometry ?? new PathGeometry() : new PathGeometry();
        }
    }
}
