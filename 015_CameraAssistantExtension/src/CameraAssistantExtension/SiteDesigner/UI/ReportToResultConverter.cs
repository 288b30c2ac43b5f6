using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    /// <summary>
    /// Turns the report (the list of top results) into one single-root tree per result, so each
    /// list entry shows its result as a tree.
    /// </summary>
    internal class ReportToResultConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as IEnumerable<IResult>)?.Select(r => new[] { r }).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
