/*
 * Creates a device browser of the requested browser kind.
 */
namespace CameraAssistantExtension.DeviceBrowser
{
    internal interface IDeviceBrowserFactory
    {
        IDeviceBrowser Create(DeviceBrowserType type);
    }
}
