/*
 * Decides whether a metadata column's help tooltip is shown by reusing the help text converter.
 * The result is Visible when that converter yields non-empty text and Collapsed otherwise, so an
 * unknown or null header gets no tooltip. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CameraAssistantExtension.Metadata.Converters
{
    public class DeviceMetadataConfigurationTooltipVisibilityConverter : IValueConverter
    {
        private readonly DeviceMetadataConfigurationHelpTextConverter helpTextConverter = new DeviceMetadataConfigurationHelpTextConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var helpTextConverted = helpTextConverter.Convert(value, targetType, parameter, culture) as string;
            return string.IsNullOrEmpty(helpTextConverted) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
