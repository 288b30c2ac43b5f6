/*
 * Adds a Branding property that defaults to Brandings.Blue and points the default style lookup at
 * this class. Nothing here reads Branding, so any effect it has comes from the style.
 */
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
using System.Windows;
using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    public class TelvonexCheckBox : CheckBox
    {
        public static readonly DependencyProperty BrandingProperty;

        public Brandings Branding
        {
            get { return (Brandings)GetValue(BrandingProperty); }
            set { SetValue(BrandingProperty, value); }
        }

        static TelvonexCheckBox()
        {
            // Both steps run once, in the static constructor, before any instance exists; the
            // property is registered before the style key is overridden.
            BrandingProperty = DependencyProperty.Register("Branding", typeof(Brandings), typeof(TelvonexCheckBox), new FrameworkPropertyMetadata() { DefaultValue = Brandings.Blue });

            DefaultStyleKeyProperty.OverrideMetadata(typeof(TelvonexCheckBox), new FrameworkPropertyMetadata(typeof(TelvonexCheckBox)));
        }
    }
}
