/*
 * The two device browser kinds the factory can create.
 */
namespace CameraAssistantExtension.DeviceBrowser
{
    public enum DeviceBrowserType
    {
        CameraAssistant, Connect
    }
}
