/*
 * Theme choices passed to device browsers: light or dark.
 */
namespace CameraAssistantExtension.DeviceBrowser
{
    public enum ThemeType
    {
        Light, Dark
    }
}
