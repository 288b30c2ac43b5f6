/*
 * Compares an int against NumberToCompare with the chosen operator and returns TrueValue or
 * FalseValue. With the defaults, 0 is Visible and any other int is Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telvonex.OptimizerCommon.UI.Wpf.Converters
{
    public class IntToVisibilityConverter : IValueConverter
    {
        public IntToVisibilityConverter()
        {
            // Hidden keeps the element's layout space; setting FalseValue to Collapsed releases
            // it.
            FalseValue = Visibility.Hidden;
            TrueValue = Visibility.Visible;
            Operator = NumericConverterOperators.Equals;
            NumberToCompare = 0;
        }

        public NumericConverterOperators Operator { get; set; }
        public int NumberToCompare { get; set; }
        public Visibility TrueValue { get; set; }
        public Visibility FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed int passes, so a long, double, string or null yields UnsetValue.
            if (value is int)
            {
                int i = (int)value;
                // Example: LessThanOrEquals with 0 maps 0 and -3 to TrueValue and 2 to FalseValue.
                // An operator value outside these five cases falls through to UnsetValue.
                switch (Operator)
                {
                    case NumericConverterOperators.Equals:
                        return i == NumberToCompare ? TrueValue : FalseValue;
                    case NumericConverterOperators.GreaterThanOrEquals:
                        return i >= NumberToCompare ? TrueValue : FalseValue;
                    case NumericConverterOperators.GreaterThan:
                        return i > NumberToCompare ? TrueValue : FalseValue;
                    case NumericConverterOperators.LessThanOrEquals:
                        return i <= NumberToCompare ? TrueValue : FalseValue;
                    case NumericConverterOperators.LessThan:
                        return i < NumberToCompare ? TrueValue : FalseValue;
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
