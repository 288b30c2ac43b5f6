/*
 * Recording block of a camera: settings for continuous, motion and live streams plus storage,
 * audio and zip stream options. Each is a reference set once from JSON and may be null.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdRecording
    {
        [JsonConstructor]
        public SdRecording(
            SdRecordingModeSettings continuous, 
            SdRecordingModeSettings motion, 
            SdRecordingModeSettings live,
            SdStorage storage,
            SdAudio audio,
            SdZipStream zipstream)
        {
            Continuous = continuous;
            Motion = motion;
            Live = live;
            Storage = storage;
            Audio = audio;
            ZipStream = zipstream;
        }

        public SdRecordingModeSettings Continuous { get; }
        public SdRecordingModeSettings Motion { get; }
        public SdRecordingModeSettings Live { get; }
        public SdStorage Storage { get; }
        public SdAudio Audio { get; }
        public SdZipStream ZipStream { get; }

        /// <summary>
        /// True when any of Continuous, Motion or Live is set. For example, only Live set gives
        /// !(true) || true = true, while all three null gives false || false = false.
        /// </summary>
        public bool HasVideoStreamSettings => !(Motion == null && Continuous == null) || Live != null;
    }
}
