/*
 * Connection status of a device: connected or disconnected.
 */
namespace CameraAssistantExtension.OperatorControls.Services
{
    public enum DeviceStatus
    {
        Connected,
        Disconnected
    }
}
