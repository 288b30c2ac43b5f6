/*
 * Two list changes, with Add as 0 and Remove as 1.
 */
namespace CameraAssistantExtension.Speaker.Admin
{
    public enum ListAction
    {
        Add,
        Remove,
    }
}
