/*
 * Fixed key strings for video stream settings such as codec, frame rate, GOP, bitrate, resolution,
 * retention and recording flags, kept in one place so each key is written once.
 */
namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [System.ComponentModel.Localizable(false)]
    internal class VideoStreamProperties
    {
        /// <summary>
        /// Create a new instance of the <see cref="VideoStreamProperties"/>
        /// </summary>
        public VideoStreamProperties()
        {
        }

        /// <summary>
        /// From Codec through Resolution, the returned key equals the property name.
        /// </summary>
        public static string Codec
        {
            get { return "Codec"; }
        }

        public static string FPS
        {
            get { return "FPS"; }
        }

        public static string MaxGOPSize
        {
            get { return "MaxGOPSize"; }
        }

        public static string StreamingMode
        {
            get { return "StreamingMode"; }
        }

        public static string TargetBitrate
        {
            get { return "TargetBitrate"; }
        }

        public static string MaxBitrate
        {
            get { return "MaxBitrate"; }
        }

        public static string RetentionTime
        {
            get { return "RetentionTime"; }
        }

        public static string Compression
        {
            get { return "Compression"; }
        }

        public static string Resolution
        {
            get { return "Resolution"; }
        }

        /// <summary>
        /// ZipCompression returns ZStrength, not its own name. BitrateControlMode, LiveStream and
        /// IsDefaultPlayBack likewise return ControlMode, LiveDefault and DefaultPlayback, so a
        /// search by key text must use the returned string.
        /// </summary>
        public static string ZipCompression
        {
            get { return "ZStrength"; }
        }

        /// <summary>
        /// ZGopMode, ZFpsMode and ZGopLength return their own names, as do Record and RecordTo.
        /// </summary>
        public static string ZGopMode
        {
            get { return "ZGopMode"; }
        }

        public static string ZFpsMode
        {
            get { return "ZFpsMode"; }
        }

        public static string ZGopLength
        {
            get { return "ZGopLength"; }
        }

        public static string BitrateControlMode
        {
            get { return "ControlMode"; }
        }

        public static string LiveStream
        {
            get { return "LiveDefault"; }
        }

        public static string Record
        {
            get { return "Record"; }
        }

        public static string RecordTo
        {
            get { return "RecordTo"; }
        }

        public static string IsDefaultPlayBack
        {
            get { return "DefaultPlayback"; }
        }
    }
}
