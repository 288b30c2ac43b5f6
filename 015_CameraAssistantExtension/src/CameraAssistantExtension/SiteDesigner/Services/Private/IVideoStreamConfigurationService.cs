/*
 * Declares operations for editing a camera's video stream configuration items. Most setters take
 * one stream item and change a single setting, such as resolution, frame rate, codec, compression,
 * or the Zip GOP and FPS modes. The stream-folder methods choose the live and recording streams by
 * number, and fetch, add or remove streams.
 */
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal interface IVideoStreamConfigurationService
    {
        void SetResolution(ConfigurationItem videoStream, int width, int height);

        void SetFrameRate(ConfigurationItem videoStream, double value);

        void SetCodec(ConfigurationItem videoStream, string value);

        void SetZipMaxGopSize(ConfigurationItem videoStream, int value);

        void SetZipGopMode(ConfigurationItem videoStream, string value);

        void SetZipFpsMode(ConfigurationItem videoStream, string value);

        void SetCompression(ConfigurationItem videoStream, int value);

        void SetZipCompression(ConfigurationItem videoStream, int value);

        void EnableAverageBitrateControlMode(ConfigurationItem videoStream, string value);

        /// <summary>
        /// Folder-level methods take the stream folder item and identify a stream by number rather
        /// than by the stream item itself.
        /// </summary>
        void SetLiveStream(ConfigurationItem streamFolder, int streamNumber);

        void SetRecordingStream(ConfigurationItem streamFolder, int streamNumber);

        ConfigurationItem GetStream(ConfigurationItem streamFolder, int streamNumber);

        void AddStream(ConfigurationItem streamFolder);

        void RemoveStream(ConfigurationItem streamFolder, ConfigurationItem videoStream);

        /// <summary>
        /// Works from the camera item and its driver settings instead of a stream or folder item.
        /// </summary>
        void ResetActiveStreams(ConfigurationItem cameraItem, ConfigurationItem driverSettings);
    }
}
