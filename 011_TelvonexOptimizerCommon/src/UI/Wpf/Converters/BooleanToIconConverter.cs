/*
 * Maps a bool to the PathGeometry stored under an icon name plus "Path" in the Icons resource
 * dictionary, and falls back to an empty geometry.
 */
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Telvonex.OptimizerCommon.UI.Wpf.Converters
{
    public class BooleanToIconConverter : IValueConverter
    {
        public BooleanToIconConverter()
        {
            TrueIcon = Icons.None;
            FalseIcon = Icons.None;
        }

        public Icons TrueIcon { get; set; }
        public Icons FalseIcon { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-bool binding value throws instead of
            // falling back.
            Icons icon = ((bool)value) ? TrueIcon : FalseIcon;
            string key = icon.ToString() + "Path";
            // A fresh dictionary is built and loaded on every conversion. For example, TrueIcon
            // left at None looks up "NonePath"; a missing key or a non-PathGeometry entry gives an
            // empty PathGeometry.
            ResourceDictionaries.Icons icons = new ResourceDictionaries.Icons();
            icons.InitializeComponent();
            if (icons.Contains(key))
                return (icons[key] as PathGeometry) ?? new PathGeometry();
            return new PathGeometry();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
