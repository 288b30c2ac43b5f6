/*
 * Static help-link constants for the password management forms: an OS hardening guide and two
 * device manager pages, each a fixed string.
 */
using System.ComponentModel;

namespace CameraAssistantExtension.PasswordManagement.Forms
{
    [Localizable(false)]
    class Definitions
    {
        public static string TelvonexOSHardeningGuideUrl => "https://help.vendor.example/en-us/os-hardening-guide";
        public static string TelvonexDeviceManagerManualUrl => "https://www.vendor.example/support/tools/device-manager";
        public static string TelvonexDeviceManagerExtendManualUrl => "https://www.vendor.example/products/device-manager-extend";
    }
}
