/*
 * Views a camera assistant browser can open: automatic, settings, or applications.
 */
namespace CameraAssistantExtension.DeviceBrowser.CameraAssistant
{
    public enum CameraAssistantBrowserView
    {
        Auto,
        Settings,
        Applications
    }
}
