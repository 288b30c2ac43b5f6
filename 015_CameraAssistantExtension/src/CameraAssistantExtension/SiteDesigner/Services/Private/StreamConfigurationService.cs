/*
 * Edits camera video and metadata streams for one site through the Configuration API. Single-value
 * setters convert their input to the text the driver expects and go through
 * SetVideoStreamProperty. That method finds the property by key fragment, validates and saves the
 * item, then reads the value back from the saved result and throws on any mismatch. Live and
 * recording stream selection instead changes every stream in a stream folder locally and saves the
 * folder once. Stream add and remove use the two-step InvokeMethod pattern: a parameter item is
 * fetched, filled and then submitted, and a State of "Success" is required.
 */
using Telvonex.OptimizerCommon.Administration;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    internal class StreamConfigurationService : BaseConfigurationService, IVideoStreamConfigurationService, IMetadataStreamConfigurationService
    {
        public StreamConfigurationService(ServerId siteId) : base(siteId)
        {
        }

        /// <summary>
        /// Invariant culture keeps a dot separator, so 12.5 is written as "12.5" even where the
        /// local culture uses a comma.
        /// </summary>
        public void SetFrameRate(ConfigurationItem videoStream, double value) =>
            SetVideoStreamProperty(videoStream, VideoStreamProperties.FPS, value.ToString(CultureInfo.InvariantCulture));

        public void SetCodec(ConfigurationItem videoStream, string value) =>
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Codec, GetCodecValue(value));

        /// <summary>
        /// For example, 1920 and 1080 become "1920x1080".
        /// </summary>
        public void SetResolution(ConfigurationItem videoStream, int width, int height) =>
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Resolution, $"{width}x{height}");

        public void SetCompression(ConfigurationItem videoStream, int value) =>
            SetVideoStreamProperty(videoStream, VideoStreamProperties.Compression, value.ToString());

        public void SetZipMaxGopSize(ConfigurationItem videoStream, int value) =>
            SetVideoStreamProperty(videoStream, VideoStreamProperties.MaxGOPSize, value.ToString());

        public void SetZipGopMode(ConfigurationItem videoStream, string value) =>
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZGopMode, value);

        public void SetZipFpsMode(ConfigurationItem videoStream, string value) =>
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZFpsMode, value);

        /// <summary>
        /// Only 0, 10, 20, 30 and 50 map to a level name; for example, 20 becomes "medium". Any
        /// other number writes an empty string.
        /// </summary>
        public void SetZipCompression(ConfigurationItem videoStream, int value) =>
            SetVideoStreamProperty(videoStream, VideoStreamProperties.ZipCompression, GetZipCompressionString(value));

        public void EnableAverageBitrateControlMode(ConfigurationItem videoStream, string value)
        {
            // bool.TryParse ignores case, so "True" and "true" both switch the mode to average.
            // "false" or unparsable text leaves the stream unchanged and never switches the mode
            // back.
            if (bool.TryParse(value, out bool isEnabled) && isEnabled)
            {
                SetVideoStreamProperty(videoStream, VideoStreamProperties.BitrateControlMode, BitrateControlModes.Average);
            }
        }

        public void SetLiveStream(ConfigurationItem streamFolder, int streamNumber) =>
            SetActiveStreamOfType(streamFolder, streamNumber, VideoStreamProperties.LiveStream);

        public void SetRecordingStream(ConfigurationItem streamFolder, int streamNumber) =>
            SetActiveStreamOfType(streamFolder, streamNumber, VideoStreamProperties.Record);

        /// <summary>
        /// Streams are matched by display name, so 2 finds "Video stream 2". The result is null
        /// when the folder has no children or no stream has that name.
        /// </summary>
        public ConfigurationItem GetStream(ConfigurationItem streamFolder, int streamNumber) =>
            streamFolder.Children?.FirstOrDefault(s => s.DisplayName == $"Video stream {streamNumber}");

        public void AddStream(ConfigurationItem streamFolder)
        {
            var addStreamMethodParam = InvokeMethod(ServiceSiteId, streamFolder, "AddStream");
            var response = InvokeMethod(ServiceSiteId, addStreamMethodParam, "AddStream", false);
            var stateProp = response.Properties.FirstOrDefault(p => p.Key == "State");
            if (stateProp == null || stateProp.Value != "Success")
            {
                throw new Exception($"Failed to add stream: {response}");
            }
        }

        public void RemoveStream(ConfigurationItem streamFolder, ConfigurationItem videoStream)
        {
            var addStreamMethodParam = InvokeMethod(ServiceSiteId, streamFolder, "RemoveStream");
            SetParameter(addStreamMethodParam, "ItemSelection", videoStream.GetProperty("Name").Value);

            var response = InvokeMethod(ServiceSiteId, addStreamMethodParam, "RemoveStream", false);
            var stateProp = response.Properties.FirstOrDefault(p => p.Key == "State");
            if (stateProp == null || stateProp.Value != "Success")
            {
                throw new Exception($"Failed to remove stream: {response}");
            }
        }

        /// <summary>
        /// Keeps only the camera stream whose display name matches stream 1 of the driver settings.
        /// A stream is added when none matches, and every other stream in the camera's stream
        /// folder is removed one by one.
        /// </summary>
        public void ResetActiveStreams(ConfigurationItem cameraItem, ConfigurationItem driverSettings)
        {
            ConfigurationItem driverVideoStream1 = GetStream(driverSettings, 1);
            ConfigurationItem videoStreamFolder = GetFolderItems(cameraItem, "StreamFolder");

            if (!videoStreamFolder.Children.Any(s => s.DisplayName == driverVideoStream1.DisplayName))
            {
                AddStream(videoStreamFolder);
            }

            var videoStreams = videoStreamFolder
                ?.Children.Where(s => s.DisplayName != driverVideoStream1.DisplayName);

            foreach (var stream in videoStreams)
            {
                RemoveStream(videoStreamFolder, stream);
            }
        }

        /// <summary>
        /// Metadata flags are written as "yes" or "no" text.
        /// </summary>
        public void EnableAnalytics(ConfigurationItem metadataStream) =>
            SetVideoStreamProperty(metadataStream, "MetadataAnalytics", "yes");

        public void DisableAnalytics(ConfigurationItem metadataStream) =>
            SetVideoStreamProperty(metadataStream, "MetadataAnalytics", "no");

        public void EnableEvents(ConfigurationItem metadataStream) =>
            SetVideoStreamProperty(metadataStream, "MetadataEvents", "yes");

        public void DisableEvents(ConfigurationItem metadataStream) =>
            SetVideoStreamProperty(metadataStream, "MetadataEvents", "no");

        /// <summary>
        /// Property keys are full paths, so the match uses the name wrapped in slashes and takes
        /// the first key containing it.
        /// </summary>
        private Property GetVideoStreamProperty(ConfigurationItem videoStreamItem, string propertyName) =>
            videoStreamItem?.Properties.FirstOrDefault(p => p.Key.Contains($"/{propertyName}/"));

        private void SetVideoStreamProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            var property = GetVideoStreamProperty(configItem, propertyKey);
            if (property != null)
            {
                string initialValue = property.Value;
                // The value is changed on the local item first so that validation checks the new
                // value before anything is saved.
                property.Value = newValue;

                ValidateResult validation = ConfigurationService.ValidateItem(configItem);
                if (validation.ValidatedOk)
                {
                    var configResp = ConfigurationService.SetItem(configItem);

                    // The saved item is found again among the children of the result by the
                    // original display name, and the value is then read back by the full property
                    // key.
                    configItem = configResp.ResultItem?
                        .Children.FirstOrDefault(i => i.DisplayName == configItem.DisplayName);

                    if (configItem == null || configItem.GetProperty(property.Key)?.Value != newValue)
                    {
                        throw new ConfigApiException($"{propertyKey} could not be set");
                    }
                }
                else
                {
                    // The old value is restored on the local item so that a rejected value does
                    // not stay on an object the caller still holds.
                    property.Value = initialValue;

                    throw new ConfigApiValidationException(validation);
                }
            }
            else
            {
                throw new ConfigApiException($"Property with key {propertyKey} could not be found");
            }
        }

        /// <summary>
        /// Marks the selected stream and clears every other stream in the folder. Streams with the
        /// stream type property get true or false. For Record, streams with RecordTo get the option named "Primary
        /// recording" or "No recording" and the matching default playback flag. Everything is saved
        /// through a single validation of the folder.
        /// </summary>
        private void SetActiveStreamOfType(ConfigurationItem streamFolder, int selectedStreamNumber, string streamTypePropertyKey)
        {
            var selectedStream = GetStream(streamFolder, selectedStreamNumber);

            if (streamFolder?.Children == null)
            {
                throw new ConfigApiException("Stream folder does not have any children");
            }

            if (selectedStream == null)
            {
                throw new ConfigApiException($"Video stream {selectedStreamNumber} was not found");
            }

            Property propertyToValidate = null;

            foreach (var stream in streamFolder.Children)
            {
                // The stream type key passed in is written, and RecordTo only when that key is
                // Record.
                bool isSelectedStream = stream.DisplayName == selectedStream.DisplayName;
                var streamTypeProperty = stream.GetProperty(streamTypePropertyKey);
                var recordToProperty = streamTypePropertyKey == VideoStreamProperties.Record ? stream.GetProperty(VideoStreamProperties.RecordTo) : null;

                if (streamTypeProperty != null)
                {
                    stream.SetPropertyNoServerValidation(streamTypePropertyKey, isSelectedStream.ToString());
                    // The selected stream's property object is kept for the check after saving;
                    // other streams leave the captured property unchanged.
                    propertyToValidate = isSelectedStream ? streamTypeProperty : propertyToValidate;
                }
                else if (recordToProperty != null)
                {
                    // The option value is looked up by its display name. If no option has that
                    // name, null is written to RecordTo.
                    string desiredValue = recordToProperty.ValueTypeInfos
                        .FirstOrDefault(vt => vt.Name.Equals(isSelectedStream ? "Primary recording" : "No recording"))?.Value;
                    stream.SetPropertyNoServerValidation(VideoStreamProperties.IsDefaultPlayBack, isSelectedStream.ToString());
                    stream.SetPropertyNoServerValidation(VideoStreamProperties.RecordTo, desiredValue);
                    propertyToValidate = isSelectedStream ? recordToProperty : propertyToValidate;
                }
            }
            // Only the property of the selected stream is checked, compared with the value of
            // the selected stream.
            ValidateSelectedStreams(streamFolder, selectedStream, propertyToValidate);
        }

        private void ValidateSelectedStreams(ConfigurationItem configItem, ConfigurationItem stream, Property propertyToValidate)
        {
            ValidateResult v = ConfigurationService.ValidateItem(configItem);
            // A null property, which happens when no stream had the stream type or RecordTo
            // property, also ends in the validation exception, even when validation passed.
            if (v.ValidatedOk && propertyToValidate != null)
            {
                ConfigurationService.SetItem(configItem);
                // After SetItem, the check reads the selected stream from the same local folder
                // item and compares it with the value captured during the loop.
                var streamItem = configItem.Children?
                        .FirstOrDefault(s => s.DisplayName == stream.DisplayName);
                var validation = streamItem.GetProperty(propertyToValidate.Key);
                if (validation?.Value != propertyToValidate.Value)
                {
                    throw new ConfigApiException("New selected stream could not be set");
                }
            }
            else
            {
                throw new ConfigApiValidationException(v);
            }
        }

        /// <summary>
        /// Returns the first child of the folder rather than the folder itself; for "StreamFolder",
        /// that is the first item listed under the camera's stream folder.
        /// </summary>
        private ConfigurationItem GetFolderItems(ConfigurationItem cameraItem, string itemType)
        {
            ConfigurationItem folderItems = ConfigurationService.GetChildItems(cameraItem.Path)
                ?.FirstOrDefault(f => f.ItemType == itemType);

            ConfigurationItem item = ConfigurationService.GetChildItems(folderItems.Path)?.FirstOrDefault();

            return item;
        }

        private string GetZipCompressionString(int value)
        {
            switch (value)
            {
                case 0:
                    return "off";
                case 10:
                    return "low";
                case 20:
                    return "medium";
                case 30:
                    return "high";
                case 50:
                    return "extreme";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Display codec names map to driver values, so "H.265" becomes "h265" and "MJPEG" becomes
        /// "jpeg". Any other text is passed through unchanged.
        /// </summary>
        private string GetCodecValue(string value)
        {
            switch (value)
            {
                case "H.264":
                    return "h264";
                case "H.265":
                    return "h265";
                case "MJPEG":
                    return "jpeg";
                default:
                    return value;
            }
        }
    }
}
