/*
 * Three media item states: Local 0, Uploaded 1, OnlyOnSpeaker 2.
 */
namespace CameraAssistantExtension.Speaker.Admin.MediaList
{
    public enum State
    {
        Local,
        Uploaded,
        OnlyOnSpeaker,
    }
}
