/*
 * Says whether a list change adds or removes an entry.
 */
namespace CameraAssistantExtension.Speaker.Legacy
{
    public enum ListAction
    {
        Add,
        Remove,
    }
}
