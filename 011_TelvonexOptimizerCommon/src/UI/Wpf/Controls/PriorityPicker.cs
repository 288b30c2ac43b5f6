using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// Edit box for a priority value, kept as text (ValueText, two-way by default) as the audio
    /// session requests carry it.
    /// </summary>
    public class PriorityPicker : UserControl
    {
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register("ValueText", typeof(string), typeof(PriorityPicker), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public PriorityPicker()
        {
            var valueTextBox = new TextBox { MinWidth = 40, HorizontalContentAlignment = HorizontalAlignment.Right };
            valueTextBox.SetBinding(TextBox.TextProperty, new Binding(nameof(ValueText)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Content = valueTextBox;
        }

        public string ValueText
        {
            get { return (string)GetValue(ValueTextProperty); }
            set { SetValue(ValueTextProperty, value); }
        }
    }
}
