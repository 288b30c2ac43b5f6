/*
 * Turns a SecureEntryViews value into the Geometry used as its menu icon. The Geometry is looked
 * up by key in the ResourceDictionary property, which has to be assigned before any conversion
 * runs. Conversion only works in one direction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CameraAssistantExtension.SecureEntry.Converters
{
    public class MenuIconToPathDataConverter : IValueConverter
    {
        /// <summary>
        /// Holds the icon geometries. Each key used below has to exist here, or that menu entry
        /// gets no icon.
        /// </summary>
        public ResourceDictionary ResourceDictionary { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a SecureEntryViews value, including null, falls through to a
            // null result.
            if (value is SecureEntryViews view)
            {
                // Keys match the enum names except AddDoorControllers, which uses "AddDoors". An
                // enum value not listed here yields null.
                return view switch
                {
                    SecureEntryViews.Unspecified => GetPath("Unspecified"),
                    SecureEntryViews.Home => GetPath("Home"),
                    SecureEntryViews.AddDoorControllers => GetPath("AddDoors"),
                    SecureEntryViews.VmsIntegration => GetPath("VmsIntegration"),
                    SecureEntryViews.DoorsAndZones => GetPath("DoorsAndZones"),
                    SecureEntryViews.AccessManagement => GetPath("AccessManagement"),
                    SecureEntryViews.CardFormatsAndPIN => GetPath("CardFormatsAndPIN"),
                    SecureEntryViews.MultiSite => GetPath("MultiSite"),
                    SecureEntryViews.IdentificationProfiles => GetPath("IdentificationProfiles"),
                    SecureEntryViews.EncryptedCommunication => GetPath("EncryptedCommunication"),
                    SecureEntryViews.ActiveDirectorySettings => GetPath("ActiveDirectorySettings"),
                    _ => default,
                };
            }

            return default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target binding is supported.
            throw new NotSupportedException();
        }

        /// <summary>
        /// A missing key and a resource that is not a Geometry both give null rather than an
        /// exception.
        /// </summary>
        private Geometry GetPath(string geometryKey) => ResourceDictionary[geometryKey] as Geometry;
    }
}
