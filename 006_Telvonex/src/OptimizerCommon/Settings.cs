using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// Helper for interacting with Optimizer settings
    /// </summary>
    [Localizable(false)]
    public class Settings
    {
        /// <summary>
        /// Shared machine-level key; readers that pass true for user-specific use the same path
        /// under the current user hive.
        /// </summary>
        private static readonly IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect");

        private const string WebBrowserRemoteDebuggingPortSetting = "WebBrowserRemoteDebuggingPort";
        private const int MinimumWebBrowserRemoteDebuggingPort = 1024;
        private const int MaximumWebBrowserRemoteDebuggingPort = 65535;

        /// <summary>
        /// Whether anonymous usage data can be sent to Telvonex
        /// </summary>
        public static bool UsageDataCollectionEnabled
        {
            // Reads come straight from the registry, but writes go through an elevated AdminTasks
            // call, because the value lives under HKLM.
            get => registryService.ReadBool("UsageDataCollection", false);
            set => AdminTasksHelper.UpdateUsageDataSetting("general", value);
        }

        /// <summary>
        /// Whether anonymous device data can be sent to Telvonex
        /// </summary>
        public static bool DeviceDataCollectionEnabled
        {
            get => registryService.ReadBool("DeviceDataCollection", false);
            set => AdminTasksHelper.UpdateUsageDataSetting("device", value);
        }

        /// <summary>
        /// User ID used in all tracking events
        /// </summary>
        public static string InstallationId
        {
            get
            {
                // On first read a new GUID is written and read back. If writing fails, the
                // read-back returns null; a thrown exception instead yields Guid.Empty.
                string installationId = "InstallationId";
                var id = registryService.ReadString(installationId, null);
                if (string.IsNullOrEmpty(id))
                {
                    try
                    {
                        // Generate new ID
                        registryService.WriteString(installationId, Guid.NewGuid().ToString());
                        id = registryService.ReadString(installationId, null);
                    }
                    catch
                    {
                        return Guid.Empty.ToString();
                    }
                }

                return id;
            }
        }


        /// <summary>
        /// Current optimizer version based on Admin Task process path
        /// </summary>
        public static Version CurrentVersion
        {
            get
            {
                string currentVersion = "CurrentVersion";
                var version = registryService.ReadString(currentVersion, null);
                if (!string.IsNullOrEmpty(version))
                {
                    // A malformed registry string makes the Version constructor throw to the
                    // caller.
                    return new Version(version);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the release type of the currently installed Optimizer version. The release type is not used in tracking but is only intended for debugging. 
        /// </summary>
        public static string ReleaseType
        {
            get
            {
                string releaseType = "ReleaseType";
                return registryService.ReadString(releaseType, string.Empty);
            }
        }

        /// <summary>
        /// Gets the port for remote debugging of the browser, or 0 if remote debugging is disabled
        /// </summary>
        public static int WebBrowserRemoteDebuggingPort
        {
            get
            {
                var value = registryService.ReadInt(WebBrowserRemoteDebuggingPortSetting, 0);

                // 0 means disabled. Values outside 1024-65535 are logged and treated as disabled,
                // so 80 gives 0 and 9222 gives 9222.
                if(value == 0)
                {
                    // Disabled
                    return 0;
                }
                else if(value < MinimumWebBrowserRemoteDebuggingPort || value > MaximumWebBrowserRemoteDebuggingPort)
                {
                    // Invalid value - disable
                    Log.Error($"Invalid {WebBrowserRemoteDebuggingPortSetting} in registry: {value.ToString()}. Valid range is {MinimumWebBrowserRemoteDebuggingPort}" +
                        $"-{MaximumWebBrowserRemoteDebuggingPort}. Using default (disabled).");
                    return 0;
                }
                else
                {
                    // Enabled
                    return value;
                }
            }
        }

        public static bool WebBrowserRemoteDebuggingEnabled => (WebBrowserRemoteDebuggingPort > 0);

        /// <summary>
        /// Lastest version is set by AdminTask to pass on to UI
        /// </summary>
        public static Version LatestVersion { get => new Version(registryService.ReadString("LastestVersion", "0.0.0.0", true)); 
            // Stored per user; a null value throws NullReferenceException here.
            set => registryService.WriteString("LastestVersion", value.ToString(), true); }

        /// <summary>
        /// Ready for update.
        /// </summary>
        public static bool IsUpdating { get => registryService.ReadBool("Updating", false, true);
            set 
            {
                // False deletes the value rather than writing 0, so a missing value and false read
                // the same.
                if (value)
                    registryService.WriteBool("Updating", value, true);
                else
                    registryService.DeleteValue("Updating", true);
            } 
        }

        /// <summary>
        /// Set in Admin task after it processes the data collection. So that MIP plugin knows whether 
        /// the admin task handled the usage data selection. 
        /// </summary>
        public static bool IsDataCollectionSelectionMade { 
            get => registryService.ReadBool("IsDataCollectionSelectionMade", false, true);
            set 
            {
                if (value)
                    registryService.WriteBool("IsDataCollectionSelectionMade", value, true);
                else
                    registryService.DeleteValue("IsDataCollectionSelectionMade", true);
            }
        }

        public static NotificationSetting DefaultNotificationSetting
        {
            get
            {
                string defaultNotificationSetting = "DefaultNotificationSetting";

                var setting = registryService.ReadString(defaultNotificationSetting, string.Empty);
                // Matching is exact and case-sensitive; anything else, including a missing value,
                // gives NotSet.
                switch (setting)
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
