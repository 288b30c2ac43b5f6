/*
 * WPF value converter that maps a SecureEntryViews value to the Geometry stored under a chosen key
 * in the ResourceDictionary assigned to the converter. Most keys match the enum names, but several
 * differ: Devices uses "DoorControllers", AccessManagementSettings uses "Options",
 * AccessManagementGeneralSettings uses "Settings" and ImportExport uses "Export". Null input,
 * non-enum input, unlisted enum values and resources that are not a Geometry all give null.
 * Converting back always throws, so only one-way bindings work.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using CameraAssistantExtension.SecureEntry.Common;

namespace CameraAssistantExtension.SecureEntry.Common.UI.Converters
{
    [Localizable(false)]
    public class SecureEntryViewsToPathDataConverter : IValueConverter
    {
        /// <summary>
        /// Must be set before Convert runs with a SecureEntryViews value, because GetPath indexes
        /// it directly.
        /// </summary>
        public ResourceDictionary ResourceDictionary { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not a SecureEntryViews skips the switch and returns null.
            if (value is SecureEntryViews view)
            {
                // For example, SecureEntryViews.AccessManagementCustomCardholderFields looks up
                // the key "CardholderFields".
                return view switch
                {
                    SecureEntryViews.Unspecified                        => GetPath("Unspecified"),
                    SecureEntryViews.Home                               => GetPath("Home"),
                    SecureEntryViews.Devices                            => GetPath("DoorControllers"),
                    SecureEntryViews.VmsIntegration                     => GetPath("VmsIntegration"),
                    SecureEntryViews.DoorsAndZones                      => GetPath("DoorsAndZones"),
                    SecureEntryViews.CardholderManagement               => GetPath("CardholderManagement"),
                    SecureEntryViews.CardFormatsAndPIN                  => GetPath("CardFormatsAndPIN"),
                    SecureEntryViews.MultiSite                          => GetPath("MultiSite"),
                    SecureEntryViews.IdentificationProfiles             => GetPath("IdentificationProfiles"),
                    SecureEntryViews.EncryptedCommunication             => GetPath("EncryptedCommunication"),
                    SecureEntryViews.ActiveDirectorySettings            => GetPath("ActiveDirectorySettings"),
                    SecureEntryViews.AccessManagementSettings           => GetPath("Options"),
                    SecureEntryViews.AccessManagementGeneralSettings    => GetPath("Settings"),
                    SecureEntryViews.AccessManagementCustomCardholderFields => GetPath("CardholderFields"),
                    SecureEntryViews.AccessManagementFacilityCode       => GetPath("FacilityCode"),
                    SecureEntryViews.AccessManagementEmailTemplates     => GetPath("EmailTemplates"),
                    SecureEntryViews.AccessManagementBadgeTemplates     => GetPath("BadgeTemplates"),
                    SecureEntryViews.Reports                            => GetPath("Reports"),
                    SecureEntryViews.ImportExport                       => GetPath("Export"),
                    _ => null,
                };
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No mapping from a geometry back to a view exists.
            throw new NotImplementedException();
        }

        private Geometry GetPath(string geometryKey)
        {
            // The "as" cast turns a resource of another type, or a missing entry, into null
            // instead of throwing.
            return ResourceDictionary[geometryKey] as Geometry;
        }
    }
}
