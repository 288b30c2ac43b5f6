/*
 * Combines several bound values into one Visibility. It returns TrueValue when all of them are
 * true and FalseValue otherwise. It returns UnsetValue when no value is a bool or the target type
 * is not Visibility.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Telvonex.OptimizerCommon.UI.Wpf.Converters
{
    public class BooleanToVisibilityMultipleValueConverter : IMultiValueConverter
    {
        public BooleanToVisibilityMultipleValueConverter()
        {
            // Hidden keeps the element's layout space; setting FalseValue to Collapsed releases
            // it.
            FalseValue = Visibility.Hidden;
            TrueValue = Visibility.Visible;
        }

        public Visibility TrueValue { get; set; }

        public Visibility FalseValue { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Examples: {true, true} gives TrueValue, {true, null} gives FalseValue, and {null,
            // "x"} gives UnsetValue because no bool is present.
            if (targetType == typeof(Visibility) && values.OfType<bool>().Any())
            {
                // Any value that is not a bool counts as false, so every binding in the group must
                // supply true to give TrueValue.
                if (values.All(x => x is bool && (bool)x))
                    return TrueValue;
                return FalseValue;
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
