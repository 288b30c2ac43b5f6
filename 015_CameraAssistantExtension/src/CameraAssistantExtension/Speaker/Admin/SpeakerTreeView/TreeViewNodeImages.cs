/*
 * Values are explicit and not consecutive; 0, 1 and 5 have no member, so casting them gives
 * unnamed values.
 */
namespace CameraAssistantExtension.Speaker.Admin.SpeakerTreeView
{
    public enum TreeViewNodeImages
    {
        SpeakerKey = 2,
        SpeakerGroupKey = 3,
        DisconnectedKey = 4,
        AccessDeniedKey = 6,
        SpeakerErrorKey = 7,
    }
}
