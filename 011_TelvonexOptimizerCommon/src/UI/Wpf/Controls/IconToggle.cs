/*
 * Adds three brush properties to the toggle button and points the default style lookup at this
 * class.
 */
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
using System.Windows;
using System.Windows.Media;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    public class IconToggle : TelvonexToggleButton
    {
        /// <summary>
        /// Registered with empty metadata, so each brush defaults to null, and nothing here falls
        /// back to another brush when one is unset.
        /// </summary>
        public static readonly DependencyProperty PrimaryBrushProperty =
            DependencyProperty.Register("PrimaryBrush", typeof(Brush), typeof(IconToggle), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty PrimaryBrushCheckedProperty =
            DependencyProperty.Register("PrimaryBrushChecked", typeof(Brush), typeof(IconToggle), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty HoverBackgroundBrushProperty =
            DependencyProperty.Register("HoverBackgroundBrush", typeof(Brush), typeof(IconToggle), new FrameworkPropertyMetadata());

        /// <summary>
        /// Overriding the default style key makes WPF apply the theme style keyed by IconToggle
        /// instead of the base class's default style.
        /// </summary>
        static IconToggle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconToggle), new FrameworkPropertyMetadata(typeof(IconToggle)));
        }

        /// <summary>
        /// The class itself never reads these brushes; they take effect only through bindings in a
        /// style or template.
        /// </summary>
        public Brush PrimaryBrush
        {
            get { return (Brush)GetValue(PrimaryBrushProperty); }
            set { SetValue(PrimaryBrushProperty, value); }
        }

        public Brush PrimaryBrushChecked
        {
            get { return (Brush)GetValue(PrimaryBrushCheckedProperty); }
            set { SetValue(PrimaryBrushCheckedProperty, value); }
        }

        public Brush HoverBackgroundBrush
        {
            get { return (Brush)GetValue(HoverBackgroundBrushProperty); }
            set { SetValue(HoverBackgroundBrushProperty, value); }
        }
    }
}
