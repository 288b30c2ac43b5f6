/*
 * Gives a radio button a Branding property, defaulting to Brandings.Blue, and a
 * VerticalButtonAlignment property, defaulting to Center. It also points the default style lookup
 * at this class.
 */
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
using System.Windows;
using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    public class TelvonexRadioButton : RadioButton
    {
        public static readonly DependencyProperty BrandingProperty;

        public Brandings Branding
        {
            get { return (Brandings)GetValue(BrandingProperty); }
            set { SetValue(BrandingProperty, value); }
        }

        /// <summary>
        /// This is a separate property from the control's own VerticalAlignment and
        /// VerticalContentAlignment. Nothing in this class reads it, so it takes effect only where
        /// the style binds it.
        /// </summary>
        public static readonly DependencyProperty VerticalButtonAlignmentProperty;

        public VerticalAlignment VerticalButtonAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalButtonAlignmentProperty); }
            set { SetValue(VerticalButtonAlignmentProperty, value); }
        }

        static TelvonexRadioButton()
        {
            // The static constructor runs once, before any instance exists, so both properties are
            // registered before the style key override.
            BrandingProperty = DependencyProperty.Register("Branding", typeof(Brandings), typeof(TelvonexRadioButton), new FrameworkPropertyMetadata() { DefaultValue = Brandings.Blue });

            VerticalButtonAlignmentProperty = DependencyProperty.Register("VerticalButtonAlignment", typeof(VerticalAlignment), typeof(TelvonexRadioButton), new FrameworkPropertyMetadata() { DefaultValue = VerticalAlignment.Center });

            DefaultStyleKeyProperty.OverrideMetadata(typeof(TelvonexRadioButton), new FrameworkPropertyMetadata(typeof(TelvonexRadioButton)));
        }
    }
}
