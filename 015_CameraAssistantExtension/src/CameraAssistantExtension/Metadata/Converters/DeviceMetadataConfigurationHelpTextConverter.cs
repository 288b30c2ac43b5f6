/*
 * Maps a metadata configuration column header text to its help description for WPF bindings. The
 * bound value is compared with four column-name resources, and the matching description resource
 * is returned. Anything else, including null or a non-string value, converts to an empty string,
 * which the tooltip visibility converter treats as having no help. Conversion works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CameraAssistantExtension.Metadata.Converters
{
    public class DeviceMetadataConfigurationHelpTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;
            if (stringValue != null)
            {
                // String equality is ordinal and case-sensitive, so a header must match the
                // resource text exactly; the culture argument is ignored.
                if (stringValue == Properties.Resources.MetadataConfigurationEventDataColumn)
                {
                    return Properties.Resources.MetadataConfigurationEventDataColumnDescription;
                }

                if (stringValue == Properties.Resources.MetadataConfigurationAnalyticsDataColumn)
                {
                    return Properties.Resources.MetadataConfigurationAnalyticsDataColumnDescription;
                }

                if (stringValue == Properties.Resources.MetadataConfigurationCapabilitiesColumn)
                {
                    return Properties.Resources.MetadataConfigurationCapabilitiesColumnDescription;
                }

                if (stringValue == Properties.Resources.MetadataConfigurationConsolidatedMetadataEnabledColumn)
                {
                    return Properties.Resources.MetadataConfigurationConsolidatedMetadataEnabledColumnDescription;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
