/*
 * Holds the source-type strings "device" for door controllers and "door" for doors as
 * constant-valued properties.
 */
namespace Telvonex.EventServer.SecureEntry.Definitions
{
    [System.ComponentModel.Localizable(false)]
    static class SecureEntrySourceTypes
    {
        public static string DoorController
        {
            get { return "device"; }
        }

        public static string Door
        {
            get { return "door"; }
        }
    }
}
