/*
 * Reads and writes installation-wide settings under one registry key through IRegistryService. The
 * usage and device data opt-ins are read directly but written through AdminTasksHelper.
 * InstallationId is created the first time it is read, and the version and release values are
 * parsed from stored strings. Several calls pass an extra true argument to the registry service.
 * The two flag setters delete the value instead of storing false.
 */
using System;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon
{
    [Localizable(false)]
    class Settings
    {
        private static IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect");

        public static bool UsageDataCollectionEnabled
        {
            get => registryService.ReadBool("UsageDataCollection", false);
            // The getter reads "UsageDataCollection", but the setter never writes it here; it
            // hands the "general" category to AdminTasksHelper.
            set => AdminTasksHelper.UpdateUsageDataSetting("general", value);
        }

        /// <summary>
        /// Whether user has opted in to collect data from specific devices
        /// </summary>
        public static bool DeviceDataCollectionEnabled
        {
            get => registryService.ReadBool("DeviceDataCollection", false);
            // Same split as the usage setting, using the "device" category and the
            // "DeviceDataCollection" value.
            set => AdminTasksHelper.UpdateUsageDataSetting("device", value);
        }

        public static string InstallationId
        {
            get
            {
                var key = "InstallationId";
                var installationId = registryService.ReadString(key, null);
                // Both a missing value (null) and an empty string cause a new ID to be generated.
                if (string.IsNullOrEmpty(installationId))
                {
                    try
                    {
                        // The new GUID is read back so the returned ID is the one the registry
                        // actually holds.
                        registryService.WriteString(key, Guid.NewGuid().ToString());
                        installationId = registryService.ReadString(key, null);
                    }
                    catch
                    {
                        // On any write or read failure, returns the string form of Guid.Empty.
                        // Nothing is stored, so the next read tries again.
                        return Guid.Empty.ToString();
                    }
                }
                return installationId;
            }
        }

        public static Version CurrentVersion
        {
            get
            {
                var key = "CurrentVersion";
                var versionStr = registryService.ReadString(key, null);
                // Returns null when the value is missing. A stored string that is not a valid
                // version, such as "abc", makes the Version constructor throw.
                if (!string.IsNullOrEmpty(versionStr)) return new Version(versionStr);
                return null;
            }
        }

        public static string ReleaseType
        {
            get
            {
                var key = "ReleaseType";
                return registryService.ReadString(key, string.Empty);
            }
        }

        public static Version LatestVersion
        {
            get
            {
                return new Version(registryService.ReadString("LastestVersion", "0.0.0.0", true));
            }
            set
            {
                registryService.WriteString("LastestVersion", value.ToString(), true);
            }
        }

        public static bool IsUpdating
        {
            get
            {
                return registryService.ReadBool("Updating", false, true);
            }
            set
            {
                // Writing false removes the value, so a later read falls back to its default of
                // false.
                if (value)
                {
                    registryService.WriteBool("Updating", value, true);
                }
                else
                {
                    registryService.DeleteValue("Updating", true);
                }
            }
        }

        public static bool IsDataCollectionSelectionMade
        {
            get
            {
                return registryService.ReadBool("IsDataCollectionSelectionMade", false, true);
            }
            set
            {
                if (value)
                {
                    registryService.WriteBool("IsDataCollectionSelectionMade", value, true);
                }
                else
                {
                    registryService.DeleteValue("IsDataCollectionSelectionMade", true);
                }
            }
        }

        public static NotificationSetting DefaultNotificationSetting
        {
            get
            {
                var key = "DefaultNotificationSetting";
                var value = registryService.ReadString(key, string.Empty);
                // The match is exact and case-sensitive, so "Disable", an empty string or a
                // missing value all give NotSet.
                switch (value)
                {
                    case "disable":
                        return NotificationSetting.Disable;
                    case "enable":
                        return NotificationSetting.Enable;
                    default:
                        return NotificationSetting.NotSet;
                }
            }
        }
    }
}
