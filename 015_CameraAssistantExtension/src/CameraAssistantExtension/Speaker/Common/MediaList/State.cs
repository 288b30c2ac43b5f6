/*
 * Marks where a media item lives: local, uploaded, or only on the speaker.
 */
namespace CameraAssistantExtension.Speaker.Common.MediaList
{
    public enum State
    {
        Local,
        Uploaded,
        OnlyOnSpeaker
    }
}
