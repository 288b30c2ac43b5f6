/*
 * Immutable pair of flags read from JSON through the marked constructor, telling whether audio is
 * enabled for live view and for recording.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdAudio
    {
        [JsonConstructor]
        public SdAudio(bool liveViewEnabled, bool recordingEnabled)
        {
            LiveViewEnabled = liveViewEnabled;
            RecordingEnabled = recordingEnabled;
        }

        public bool LiveViewEnabled { get; }
        public bool RecordingEnabled { get; }
    }
}
