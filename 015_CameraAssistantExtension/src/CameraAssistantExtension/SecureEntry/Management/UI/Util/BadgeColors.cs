/*
 * Badge colour choices, with None as the default zero value.
 */
namespace CameraAssistantExtension.SecureEntry.Management.UI.Util
{
    public enum BadgeColors
    {
        None,
        Green,
        Red,
        Orange,
        Yellow
    }
}
