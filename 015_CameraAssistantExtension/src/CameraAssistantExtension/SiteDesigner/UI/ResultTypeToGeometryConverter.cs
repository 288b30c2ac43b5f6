using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    /// <summary>
    /// The icon of a result type: a check mark for success, an exclamation mark for a warning and a
    /// cross for an error; as a shape for a Path, as that character for a text.
    /// </summary>
    [Localizable(false)]
    internal class ResultTypeToGeometryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = value as ResultType? ?? ResultType.Success;
            if (targetType == typeof(string))
            {
                return type == ResultType.Success ? "\u2713" : type == ResultType.Warning ? "!" : "\u2717";
            }
            switch (type)
            {
                case ResultType.Warning:
                    return Geometry.Parse("M9,2 L11,2 L11,13 L9,13 Z M9,16 L11,16 L11,18 L9,18 Z");
                case ResultType.Error:
                    return Geometry.Parse("M3,5 L5,3 L10,8 L15,3 L17,5 L12,10 L17,15 L15,17 L10,12 L5,17 L3,15 L8,10 Z");
                default:
                    return Geometry.Parse("M2,10 L4,8 L8,12 L16,4 L18,6 L8,16 Z");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
