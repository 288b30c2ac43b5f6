/*
 * Compares a double against NumberToCompare with the chosen operator and returns TrueValue or
 * FalseValue. With the defaults, exactly 0 is Visible and every other double is Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telvonex.OptimizerCommon.UI.Wpf.Converters
{
    public class DoubleToVisibilityConverter : IValueConverter
    {
        public DoubleToVisibilityConverter()
        {
            FalseValue = Visibility.Hidden;
            TrueValue = Visibility.Visible;
            Operator = NumericConverterOperators.Equals;
            NumberToCompare = 0;
        }

        public NumericConverterOperators Operator { get; set; }
        public double NumberToCompare { get; set; }
        public Visibility TrueValue { get; set; }
        public Visibility FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double passes, so an int, float or null source yields UnsetValue
            // instead of a comparison.
            if (value is double)
            {
                double d = (double)value;
                // Example: GreaterThan with 5 maps 7.0 to TrueValue and 5.0 to FalseValue. NaN
                // fails every comparison and always gets FalseValue. An operator value outside
                // these five cases drops through to UnsetValue.
                switch (Operator)
                {
                    case NumericConverterOperators.Equals:
                        // Equality is exact, so a computed 0.1 + 0.2 does not equal 0.3 and gives
                        // FalseValue.
                        return d == NumberToCompare ? TrueValue : FalseValue;
                    case NumericConverterOperators.GreaterThanOrEquals:
                        return d >= NumberToCompare ? TrueValue : FalseValue;
                    case NumericConverterOperators.GreaterThan:
                        return d > NumberToCompare ? TrueValue : FalseValue;
                    case NumericConverterOperators.LessThanOrEquals:
                        return d <= NumberToCompare ? TrueValue : FalseValue;
                    case NumericConverterOperators.LessThan:
                        return d < NumberToCompare ? TrueValue : FalseValue;
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
