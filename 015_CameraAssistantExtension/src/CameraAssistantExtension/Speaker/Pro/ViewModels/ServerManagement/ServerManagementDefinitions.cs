/*
 * Holds the fixed driver id and input limits for server management fields.
 */
using System.ComponentModel;

namespace CameraAssistantExtension.Speaker.Pro.ViewModels.ServerManagement
{
    [Localizable(false)]
    internal static class ServerManagementDefinitions
    {
        public const string AampDriverId = "3CA038B4-1E4C-4B65-BBA3-616AE6C55535";

        /// <summary>
        /// 443 is the standard HTTPS port.
        /// </summary>
        public const int DefaultPort = 443;
        public const int MaxUserLength = 14;
        public const int MaxPasswordLength = 64;
        public const int MaxHostLength = 255;
        public const int MaxNameLength = 100;
        /// <summary>
        /// 65535 is the largest TCP port number.
        /// </summary>
        public const int MaxPort = 65535;
    }

}
