/*
 * Kinds of item in the legacy speaker tree, from root to speaker.
 */
namespace CameraAssistantExtension.Speaker.Legacy.SpeakerTreeView
{
    public enum Types
    {
        Speaker,
        SpeakerInZone,
        Zone,
        Folder,
        Root
    }
}
