using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    /// <summary>
    /// Shows an element only while the bound value is set (a non-empty string); the parameter
    /// "Inverted" shows it only while the value is not set.
    /// </summary>
    [Localizable(false)]
    internal class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isSet = value != null && !(value is string text && text.Length == 0);
            if ((parameter as string) == "Inverted")
            {
                isSet = !isSet;
            }
            return isSet ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
