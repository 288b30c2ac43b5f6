/*
 * Picks the brush that colours a result type in a binding, and only converts in the forward
 * direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    /// <summary>
    /// Colours a result by its type: success green, warning orange, error red.
    /// </summary>
    internal class ResultTypeToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast gives null for a null or non-ResultType value, which falls to the
            // default case, so such a value is painted green like a success.
            switch (value as ResultType?)
            {
                case ResultType.Warning:
                    return Brushes.DarkOrange;
                case ResultType.Error:
                    return Brushes.Red;
                default:
                    return Brushes.Green;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
