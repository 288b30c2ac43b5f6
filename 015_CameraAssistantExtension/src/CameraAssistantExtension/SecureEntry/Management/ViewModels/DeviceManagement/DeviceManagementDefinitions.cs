/*
 * Shared limits and defaults for device management. They cover port bounds, the field lengths used
 * by the credential validation attributes, a cap on listed discovered devices, and the model names
 * treated as supported.
 */
using System.Collections.Generic;

using System.ComponentModel;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    [Localizable(false)]
    internal class DeviceManagementDefinitions
    {
        public const int DefaultPort = 443;
        public const int MaxUserLength = 14;
        public const int MaxPasswordLength = 64;
        public const int MaxHostLength = 255;
        public const int MaxNameLength = 100;
        public const int MaxPort = 65535;
        /// <summary>
        /// When a new device arrives while this many rows are already listed, DiscoveryVM cancels
        /// discovery.
        /// </summary>
        public const int MaxDiscoveredDevices = 10_000;

        /// <summary>
        /// Compared by StartsWith against a device's NiceName, so any name beginning with one of
        /// these entries counts as supported.
        /// </summary>
        public static readonly IList<string> SupportedDeviceModels
            = new List<string> {
                "TELVONEX A12",
                "TELVONEX A16",
                "TELVONEX A17",
                "TELVONEX A18",
                "TELVONEX A8207",
                "TELVONEX A9210",
                "TELVONEX I7010",
            };
    }
}
