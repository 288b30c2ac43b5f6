/*
 * Applies a site design's camera settings to the hardware each design device has been paired with.
 * Run keeps only paired devices whose design has video stream settings. For each device with
 * enabled hardware, it reads the camera, microphone and metadata sub-items, sets their storage
 * first and then their streams. Sub-items are matched to design channels by a Channel property
 * equal to the channel index, starting at 0. Outcomes form a tree of Result objects running from
 * the run down to device, category, channel and stream; an exception on one device becomes a
 * warning on that device, and the run moves on.
 */
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.SiteDesigner.Services.Private;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services
{
    internal class SiteDesignerStreamConfigService : ISiteDesignerConfigurationService
    {
        private readonly IConfigApiUtilityService configApiUtilityService;
        private readonly StreamConfigurationService streamConfigService;
        private readonly IStorageConfigurationService storageConfigService;
        private readonly IDeviceConfigurationService deviceConfigService;
        /// <summary>
        /// Run enumerates this list lazily, so adding or removing entries while a run is in
        /// progress makes the enumeration throw InvalidOperationException.
        /// </summary>
        private readonly List<PairedDevice> pairedDevices;

        /// <summary>
        /// All three configuration services are bound to the server id of the site the platform is
        /// currently configured for, read once here.
        /// </summary>
        public SiteDesignerStreamConfigService(List<PairedDevice> pairedDevices)
        {
            this.pairedDevices = pairedDevices;
            var siteId = VideoOS.Platform.Configuration.Instance.ServerFQID.ServerId;
            configApiUtilityService = new ConfigApiUtilityService();
            streamConfigService = new StreamConfigurationService(siteId);
            storageConfigService = new StorageConfigurationService(siteId);
            deviceConfigService = new DeviceConfigurationService(siteId);
        }

        public string OperationName => Properties.Resources.SiteDesignerProgressStreamSettings;

        public IResult Run(CancellationToken ct, IProgress<ConfigurationStatus> progress)
        {
            // Created as Success; every per-device outcome is added beneath it.
            var result = new Result(Properties.Resources.SdResultCategoryStreamSettingsTitle, ResultType.Success);
            // This is a deferred query, so each Count() at the progress report re-runs the filter
            // over the whole list, giving reports such as 1/3, 2/3, 3/3 for three matching
            // devices.
            var pairedDevicesWithStreamSettings = pairedDevices.Where(d => HasStreamSettings(d));
            var progressCounter = 0;
            foreach (var pairedDevice in pairedDevicesWithStreamSettings)
            {
                // Cancellation is only checked before each device, so a device already in progress
                // finishes; the exception leaves Run and the collected results are not returned.
                ct.ThrowIfCancellationRequested();
                // Added before any work, so the device appears in the output even when its
                // configuration throws.
                var cameraStreamSettingsResult = new Result(pairedDevice.Design.Name, ResultType.Success);
                result.Children.Add(cameraStreamSettingsResult);
                try
                {
                    // Disabled hardware is not touched; it gets a warning instead.
                    if (pairedDevice.Hardware.EnableProperty.Enabled)
                    {
                        var hardwareItem = pairedDevice.Vms.UserData as ConfigurationItem;
                        var subHardwareFolders = new List<string>() { "CameraFolder", "SpeakerFolder", "MicrophoneFolder", "MetadataFolder", "InputEventFolder", "OutputFolder" };
                        var subHardwareItems = configApiUtilityService.GetSubItemsForHardware(hardwareItem, false, subHardwareFolders);
                        // Speakers, inputs and outputs are read from their folders but dropped
                        // here; only these three types are configured.
                        var subHardwareItemsWithStreamConfig = subHardwareItems.Where(d => d.ItemType == ItemTypes.Camera || d.ItemType == ItemTypes.Microphone || d.ItemType == ItemTypes.Metadata).ToList();
                        // Storage runs before the stream settings; if it throws, for example on a
                        // missing channel, this device's stream settings are skipped and the
                        // exception becomes the device warning.
                        cameraStreamSettingsResult.Children.AddRange(ChangeStorage(pairedDevice, subHardwareItemsWithStreamConfig));
                        cameraStreamSettingsResult.Children.AddRange(SetupStreamSettingsForHardwareSubItems(pairedDevice, subHardwareItemsWithStreamConfig));
                    }
                    else
                    {
                        cameraStreamSettingsResult.Children.Add(new Result(Properties.Resources.SdResultWarningHardwareDisabled, ResultType.Warning));
                    }
                }
                catch (TimeoutException)
                {
                    // A timeout gets the fixed resource description, while any other exception
                    // shows its own message.
                    cameraStreamSettingsResult.Children.Add(new Result(Properties.Resources.SdResultWarningStreamSettingsConfigFailed, ResultType.Warning, Properties.Resources.SdResultWarningStreamSettingsConfigFailedDescription));
                }
                catch (Exception ex)
                {
                    cameraStreamSettingsResult.Children.Add(new Result(Properties.Resources.SdResultWarningStreamSettingsConfigFailed, ResultType.Warning, ex.Message));
                }
                // Reported after every device, including a failed one.
                progress?.Report(new ConfigurationStatus(OperationName, ++progressCounter, pairedDevicesWithStreamSettings.Count()));
            }
            return result;
        }

        /// <summary>
        /// Sets storage per sub-item from the design's retention time. The storage result is always
        /// returned, with no children for designs that are neither single nor multi-channel
        /// cameras.
        /// </summary>
        private List<IResult> ChangeStorage(PairedDevice pairedDevice, List<ConfigurationItem> hardwareSubItems)
        {
            var resultList = new List<IResult>();
            var storageResult = new Result(Properties.Resources.SdResultStorage, ResultType.Success);
            resultList.Add(storageResult);
            if (pairedDevice.Design is SdCamera camera)
            {
                var retentionTime = camera.Recording.Storage.RetentionTimeDays;
                // A 30-day retention gives "Keep recordings for 30 days"; the same text is passed
                // to the storage service and shown in the result.
                string retentionString = $"Keep recordings for {retentionTime.Days} days";
                // A single-channel design applies one retention to every kept sub-item, whether
                // camera, microphone or metadata, and whether enabled or not.
                foreach (var subDevice in hardwareSubItems)
                {
                    var itemType = SdConfigApiHelper.GetItemTypeNiceName(subDevice, true);
                    try
                    {
                        storageConfigService.SetStorageForDevice(subDevice, $"{retentionString}", false);
                        storageResult.Children.Add(new Result($"{string.Format(Properties.Resources.SdResultSuccessChangeStorageForDevice, itemType, retentionString)}", ResultType.Success));
                    }
                    catch (TimeoutException)
                    {
                        // A timeout is logged as a success that carries the verification warning,
                        // plus a separate warning entry, and the loop continues; other exceptions
                        // leave this method.
                        string warningMessage = string.Format(Properties.Resources.SdResultWarningStorageMoveVerificationCheckFail, itemType);
                        storageResult.Children.Add(new Result($"{string.Format(Properties.Resources.SdResultSuccessChangeStorageForDevice, itemType, retentionString)}", ResultType.Success, warningMessage));
                        storageResult.Children.Add(new Result(warningMessage, ResultType.Warning));
                    }
                }
            }
            else if (pairedDevice.Design is SdMultiChannelCamera multiChannelCamera)
            {
                var designCameras = multiChannelCamera.Cameras.ToList();
                // Design channel i maps to the sub-item whose Channel property is i, counting from
                // 0.
                for (var i = 0; i < multiChannelCamera.Cameras.Count(); i++)
                {
                    // Find returns the first sub-item of any kept type on this channel, so only
                    // that one item, in list order, gets storage; a Channel value that is not an
                    // integer makes int.Parse throw.
                    var subHardwareItem = hardwareSubItems.Find(s => int.Parse(s.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value) == i);
                    if (subHardwareItem == null)
                    {
                        // A missing channel aborts the whole device, including its stream
                        // settings, through Run's general catch.
                        throw new Exception(string.Format(Properties.Resources.SiteDesignerExceptionSubDeviceNotFound, i, pairedDevice.Design.Name));
                    }
                    // Disabled sub-items are skipped without a result entry. Timeouts are not
                    // caught in this branch and reach Run as a device warning.
                    if (subHardwareItem.EnableProperty.Enabled)
                    {
                        var retentionTime = designCameras[i].Recording.Storage.RetentionTimeDays;
                        string retentionString = $"Keep recordings for {retentionTime.Days} days";
                        storageConfigService.SetStorageForDevice(subHardwareItem, retentionString, true);
                        storageResult.Children.Add(new Result($"{string.Format(Properties.Resources.SdResultSuccessChangeStorageForDevice, SdConfigApiHelper.GetItemTypeNiceName(subHardwareItem, true), retentionString)}", ResultType.Success));
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Builds one result per category (camera, microphone and metadata), each with one child
        /// per channel; a single-channel design is treated as channel 0.
        /// </summary>
        private List<IResult> SetupStreamSettingsForHardwareSubItems(PairedDevice pairedDevice, List<ConfigurationItem> hardwareSubItems)
        {
            var resultList = new List<IResult>();
            var cameraResult = new Result(Properties.Resources.SdResultCamera, ResultType.Success);
            var microphoneResult = new Result(Properties.Resources.SdResultMicrophone, ResultType.Success);
            var metadataResult = new Result(Properties.Resources.SdResultMetadata, ResultType.Success);
            if (pairedDevice.Design is SdCamera camera)
            {
                cameraResult.Children.AddRange(SetupStreamSettingsForCamera(hardwareSubItems, camera, 0));
                microphoneResult.Children.AddRange(SetupStreamSettingsForCameraMicrophone(hardwareSubItems, camera, 0));
                metadataResult.Children.AddRange(SetupStreamSettingsForCameraMetadata(hardwareSubItems, 0));
            }
            else if (pairedDevice.Design is SdMultiChannelCamera multiChannelCamera)
            {
                var designCameras = multiChannelCamera.Cameras.ToList();
                // An exception on one channel stops the later channels, and the entries already
                // built for earlier channels are lost because this list is never returned.
                for (var i = 0; i < multiChannelCamera.Cameras.Count(); i++)
                {
                    cameraResult.Children.AddRange(SetupStreamSettingsForCamera(hardwareSubItems, designCameras[i], i));
                    // Microphone settings come from the design camera of the same channel.
                    microphoneResult.Children.AddRange(SetupStreamSettingsForCameraMicrophone(hardwareSubItems, designCameras[i], i));
                    metadataResult.Children.AddRange(SetupStreamSettingsForCameraMetadata(hardwareSubItems, i));
                }
            }
            // Camera settings always add one entry per channel, so the camera category appears
            // whenever a camera design is processed; microphone and metadata appear only when a
            // matching sub-item exists.
            if (cameraResult.Children.Any())
            {
                resultList.Add(cameraResult);
            }
            if (microphoneResult.Children.Any())
            {
                resultList.Add(microphoneResult);
            }
            if (metadataResult.Children.Any())
            {
                resultList.Add(metadataResult);
            }

            return resultList;
        }

        [Localizable(false)]
        private List<IResult> SetupStreamSettingsForCamera(List<ConfigurationItem> hardwareSubItems, SdCamera sdCamera, int itemIndex)
        {
            var resultList = new List<IResult>();
            // Channel entries are numbered from 1 for display, so channel 0 is shown as camera 1.
            var cameraResult = new Result($"{Properties.Resources.SdResultCamera} {itemIndex + 1}", ResultType.Success);

            var cameraHardwareSubItem = hardwareSubItems.Find(s => s.ItemType == ItemTypes.Camera && int.Parse(s.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value) == itemIndex);
            if (cameraHardwareSubItem == null)
            {
                throw new Exception(string.Format(Properties.Resources.SiteDesignerExceptionCameraNotFound, itemIndex, sdCamera.Name));
            }

            if (sdCamera.Recording.HasVideoStreamSettings)
            {
                // The recording (main) stream uses the motion settings when present, otherwise the
                // continuous ones; the live settings are the secondary stream.
                var mainStreamSettings = sdCamera.Recording.Motion ?? sdCamera.Recording.Continuous;
                var secondaryStreamSettings = sdCamera.Recording.Live;
                // A disabled camera is enabled before its streams are configured.
                if (!cameraHardwareSubItem.EnableProperty.Enabled)
                {
                    deviceConfigService.SetEnabledProperty(cameraHardwareSubItem, true);
                    cameraResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessEnabledDevice, cameraHardwareSubItem.DisplayName), ResultType.Success));
                }

                // This is false whenever the main settings are null, whatever the live settings
                // are.
                var bothStreamsAreEqual = mainStreamSettings?.Equals(secondaryStreamSettings) == true;
                var driverSettings = configApiUtilityService.GetFolderItems(cameraHardwareSubItem, "DeviceDriverSettingsFolder");
                // Streams are reset on every run before streams 1 and 2 are written below.
                streamConfigService.ResetActiveStreams(cameraHardwareSubItem, driverSettings);
                // Identical live and recording settings are served by a single stream, number 1,
                // and no second stream is added.
                if (bothStreamsAreEqual)
                {
                    cameraResult.Children.AddRange(SetStreamDriverSettings(driverSettings, secondaryStreamSettings, 1, sdCamera.Recording.ZipStream));
                }
                else
                {
                    // Live settings alone go on stream 1, and main settings alone also go on
                    // stream 1. When both exist and differ, live goes on stream 1 and main on
                    // stream 2, which is then added and made the recording stream.
                    var hasStreamNr1 = false;
                    if (secondaryStreamSettings != null)
                    {
                        cameraResult.Children.AddRange(SetStreamDriverSettings(driverSettings, secondaryStreamSettings, 1, sdCamera.Recording.ZipStream));
                        hasStreamNr1 = true;
                    }

                    if (mainStreamSettings != null)
                    {
                        if (hasStreamNr1)
                        {
                            cameraResult.Children.AddRange(SetStreamDriverSettings(driverSettings, mainStreamSettings, 2, sdCamera.Recording.ZipStream));
                            var streamFolder = configApiUtilityService.GetFolderItems(cameraHardwareSubItem, "StreamFolder");
                            streamConfigService.AddStream(streamFolder);
                            // The folder is read again so that it includes the stream AddStream
                            // just created before stream 2 is chosen for recording.
                            streamFolder = configApiUtilityService.GetFolderItems(cameraHardwareSubItem, "StreamFolder");
                            streamConfigService.SetRecordingStream(streamFolder, 2);
                        }
                        else
                        {
                            cameraResult.Children.AddRange(SetStreamDriverSettings(driverSettings, mainStreamSettings, 1, sdCamera.Recording.ZipStream));
                        }
                    }
                }
            }
            resultList.Add(cameraResult);


            return resultList;
        }

        [Localizable(false)]
        private List<IResult> SetupStreamSettingsForCameraMicrophone(List<ConfigurationItem> hardwareSubItems, SdCamera sdCamera, int itemIndex)
        {
            var resultList = new List<IResult>();
            var microphoneHardwareSubItem = hardwareSubItems.Find(s => s.ItemType == ItemTypes.Microphone && int.Parse(s.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value) == itemIndex);
            var liveAudioEnabled = sdCamera.Recording.Audio.LiveViewEnabled;
            var recordingAudioEnabled = sdCamera.Recording.Audio.RecordingEnabled;
            if (microphoneHardwareSubItem != null)
            {
                var microphoneResult = new Result($"{Properties.Resources.SdResultMicrophone} {itemIndex + 1}", ResultType.Success);
                if (microphoneHardwareSubItem.EnableProperty.Enabled) // microphone is enabled, check if it should be disabled
                {
                    if (!liveAudioEnabled && !recordingAudioEnabled)
                    {
                        deviceConfigService.SetEnabledProperty(microphoneHardwareSubItem, false);
                        microphoneResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessDisabledDevice, microphoneHardwareSubItem.DisplayName), ResultType.Success));
                    }
                }
                else // microphone is disabled, check if it should be enabled
                {
                    if (liveAudioEnabled || recordingAudioEnabled)
                    {
                        deviceConfigService.SetEnabledProperty(microphoneHardwareSubItem, true);
                        microphoneResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessEnabledDevice, microphoneHardwareSubItem.DisplayName), ResultType.Success));
                    }
                }
                // This reads the state that SetEnabledProperty wrote into this same item object,
                // so a microphone enabled just above is handled here too.
                if (microphoneHardwareSubItem.EnableProperty.Enabled)
                {
                    if (recordingAudioEnabled) // microphone enabled in recordings
                    {
                        deviceConfigService.SetRecordingEnabled(microphoneHardwareSubItem, true);
                        microphoneResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessEnabledRecording, microphoneHardwareSubItem.DisplayName), ResultType.Success));
                    }
                }
                resultList.Add(microphoneResult);
            }

            return resultList;
        }

        [Localizable(false)]
        private List<IResult> SetupStreamSettingsForCameraMetadata(List<ConfigurationItem> hardwareSubItems, int itemIndex)
        {
            var resultList = new List<IResult>();
            var metadataHardwareSubItem = hardwareSubItems.Find(s => s.ItemType == ItemTypes.Metadata && int.Parse(s.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value) == itemIndex);
            if (metadataHardwareSubItem != null)
            {
                var metadataResult = new Result($"{Properties.Resources.SdResultMetadata} {itemIndex + 1}", ResultType.Success);
                var driverSettings = configApiUtilityService.GetFolderItems(metadataHardwareSubItem, "DeviceDriverSettingsFolder");
                var stream = driverSettings.Children.FirstOrDefault(c => c.ItemType == "Stream");
                streamConfigService.EnableAnalytics(stream);
                streamConfigService.EnableEvents(stream);
                metadataResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessEnabledAnalytics, SdConfigApiHelper.GetItemTypeNiceName(metadataHardwareSubItem, true)), ResultType.Success));
                metadataResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessEnabledEventData, SdConfigApiHelper.GetItemTypeNiceName(metadataHardwareSubItem, true)), ResultType.Success));
                resultList.Add(metadataResult);
            }

            return resultList;
        }

        /// <summary>
        /// Writes one stream's settings in a fixed order: frame rate, resolution, codec,
        /// compression, average bitrate, then ZipStream. Only an out-of-range resolution and an
        /// invalid codec become warnings; any other failure leaves the method and reaches Run as a
        /// device warning. ZipStream settings are skipped when none are given.
        /// </summary>
        private List<IResult> SetStreamDriverSettings(ConfigurationItem driverSettings, SdRecordingModeSettings sdRecordingModeSettings, int videoStreamNumber, SdZipStream sdZipStreamSettings = null)
        {
            var resultList = new List<IResult>();
            var streamResult = new Result(string.Format(Properties.Resources.SdResultStreamTitle, videoStreamNumber), ResultType.Success);
            resultList.Add(streamResult);
            var stream = streamConfigService.GetStream(driverSettings, videoStreamNumber);
            streamConfigService.SetFrameRate(stream, sdRecordingModeSettings.Fps);
            streamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessSetFps, sdRecordingModeSettings.Fps), ResultType.Success));
            try
            {
                streamConfigService.SetResolution(stream, sdRecordingModeSettings.Resolution.Horizontal, sdRecordingModeSettings.Resolution.Vertical);
                streamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessSetResolution, sdRecordingModeSettings.Resolution.Horizontal, sdRecordingModeSettings.Resolution.Vertical), ResultType.Success));
            }
            catch (ConfigApiValidationException ex) when (ex.HasOutOfRangeError)
            {
                // Only validation errors flagged as out of range land here, and the remaining
                // settings are still applied.
                streamResult.Children.Add(new Result(Properties.Resources.SdResultWarningResolutionNotSupported, ResultType.Warning, string.Format(Properties.Resources.SdResultWarningResolutionNotSupportedDescription, sdRecordingModeSettings.Resolution.Horizontal, sdRecordingModeSettings.Resolution.Vertical)));
            }
            try
            {
                streamConfigService.SetCodec(stream, sdRecordingModeSettings.VideoEncoding);
                streamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessSetCodec, sdRecordingModeSettings.VideoEncoding), ResultType.Success));
            }
            catch (ConfigApiValidationException ex) when (ex.Message.Contains("Codec - invalid value"))
            {
                // The error is matched by message text, so only a validation error containing
                // "Codec - invalid value" becomes this warning.
                streamResult.Children.Add(new Result(Properties.Resources.SdResultWarningCodecNotSupported, ResultType.Warning, string.Format(Properties.Resources.SdResultWarningCodecNotSupportedDescription, sdRecordingModeSettings.VideoEncoding)));
            }
            streamConfigService.SetCompression(stream, sdRecordingModeSettings.Compression);
            streamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessSetCompression, sdRecordingModeSettings.Compression), ResultType.Success));

            // The design's average bitrate is passed in as text.
            streamConfigService.EnableAverageBitrateControlMode(stream, sdRecordingModeSettings.AverageBitrate.ToString());
            streamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessSetAverageBitrateControlMode, sdRecordingModeSettings.AverageBitrate), ResultType.Success));
            if (sdZipStreamSettings != null)
            {
                var zipStreamResult = new Result(Properties.Resources.SdResultZipstream, ResultType.Success);
                streamResult.Children.Add(zipStreamResult);
                // The first failing ZipStream step stops the later ones: if the GOP mode fails,
                // the FPS mode success stays listed, a warning follows, and the max GOP size and
                // strength are not tried.
                try
                {
                    streamConfigService.SetZipFpsMode(stream, sdZipStreamSettings.FpsMode);
                    zipStreamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessZipstreamFpsMode, sdZipStreamSettings.FpsMode), ResultType.Success));

                    streamConfigService.SetZipGopMode(stream, sdZipStreamSettings.GopMode);
                    zipStreamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessZipstreamGopMode, sdZipStreamSettings.GopMode), ResultType.Success));

                    streamConfigService.SetZipMaxGopSize(stream, sdZipStreamSettings.GopMax);
                    zipStreamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessZipstreamMaxGopSize, sdZipStreamSettings.GopMax), ResultType.Success));

                    streamConfigService.SetZipCompression(stream, sdZipStreamSettings.ZipStrength);
                    // The ZipStream strength reuses the compression success message.
                    zipStreamResult.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessSetCompression, sdZipStreamSettings.ZipStrength), ResultType.Success));
                }
                catch (Exception ex)
                {
                    zipStreamResult.Children.Add(new Result(Properties.Resources.SdResultWarningZipStreamSettingsFailed, ResultType.Warning, ex.Message));
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns true for a single camera with video stream settings, or for a multi-channel
        /// camera where any channel has them; Run skips every other design. Once one channel
        /// qualifies, all channels of that device are processed.
        /// </summary>
        private bool HasStreamSettings(PairedDevice pairedDevice)
        {
            var design = pairedDevice.Design;
            if (design is SdCamera camera && camera.Recording.HasVideoStreamSettings)
            {
                return true;
            }
            else if (design is SdMultiChannelCamera multiChannelCamera && multiChannelCamera.Cameras.Any(c => c.Recording.HasVideoStreamSettings))
            {
                return true;
            }

            return false;
        }
    }
}
