/*
 * Device states; Unknown is zero and the default, and the rest count up from 1.
 */
namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    internal enum SecureEntryDeviceStates
    {
        Unknown = 0,
        Error,
        Online,
        Offline,
        Unauthorized,
        NotFound,
    }
}
