/*
 * Picks the icon geometry for a secure-entry error type in a WPF binding. Disconnected gets the
 * disconnected path and every other error type gets the rounded warning path. A value that is not
 * an error type yields null.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using CameraAssistantExtension.SecureEntry.Common;

namespace CameraAssistantExtension.SecureEntry.Management.UI.Converters
{
    [Localizable(false)]
    public class ErrorTypeToPathDataConverter : IValueConverter
    {
        /// <summary>
        /// Must be set before the first conversion. Geometries are looked up here by key, and a
        /// missing or non-geometry entry comes back as null.
        /// </summary>
        public ResourceDictionary ResourceDictionary { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case SecureEntryErrorTypes errorType:
                    var geometry = errorType == SecureEntryErrorTypes.Disconnected
                        ? GetPath("DisconnectedPath")
                        : GetPath("WarningRoundedPath");
                    return geometry;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private Geometry GetPath(string geometryKey) => ResourceDictionary[geometryKey] as Geometry;
    }
}
