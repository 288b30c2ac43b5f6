/*
 * States an audio edge zone setup can be in, including failed and not allowed.
 */
namespace CameraAssistantExtension.Speaker.AudioEdge.Forms
{
    internal enum AudioEdgeZoneState
    {
        SetupReady,
        SetupRunning,
        SetupFailed,
        SetupNotAllowed
    }
}
