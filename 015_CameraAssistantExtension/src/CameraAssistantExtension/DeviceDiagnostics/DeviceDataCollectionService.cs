namespace CameraAssistantExtension.DeviceDiagnostics
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Net.Http;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;
    using CameraAssistantExtension.Common;
    using CameraAssistantExtension.DeviceBrowser;
    using CameraAssistantExtension.DeviceDiagnostics.Private;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon;
    using Telvonex.OptimizerCommon.Administration;
    using Telvonex.OptimizerCommon.Administration.MipSdk;
    using Telvonex.OptimizerCommon.DriverCommands;
    using Telvonex.OptimizerCommon.Network;
    using Telvonex.OptimizerCommon.Tracking;
    using Telvonex.OptimizerCommon.Util;
    using Telvonex.OptimizerCommon.Util.DeviceState;
#pragma warning disable CS8600 // Ta bort null-varningar (Converting null literal or possible null value to non-nullable type)
#pragma warning disable CS1998
#pragma warning disable CS8602 // Ta bort varningen null reference
#pragma warning disable CS8604 // Possible null reference argument.
#pragma warning disable CS8620 // Argument cannot be used for parameter due to differences in the nullability of reference types.

    using Newtonsoft.Json;
    using VideoOS.ConfigurationAPI;
    using VideoOS.Platform;
    using VideoOS.ConfigurationAPI.ConfigurationFaultException;

    /// <summary>
    /// A service for retrieving state for device diagnostics.
    /// </summary>
    [Localizable(false)]
    internal class DeviceDataCollectionService : IDeviceDataCollectionService, IAcapInfoHandler
    {
        /// <summary>
        /// Set anew by each StartAsync call, so every device tracked in one run shares the same
        /// batch id.
        /// </summary>
        private string batchId = null!;

        /// <summary>
        /// A device is collected again only once more than this span has passed since its last
        /// recorded collection.
        /// </summary>
        private readonly TimeSpan collectionInterval = TimeSpan.FromDays(14);
        private List<IParameterService> parameterServices = new List<IParameterService>();
        private DeviceDiagnosticsStateService deviceDiagnosticsStateService;
        private DeviceDiagnosticsState deviceDiagnosticsState;

        /// <summary>
        /// Starts true and is only ever cleared, after a TypeLoadException from the driver-command
        /// path; from then on every device uses the plain device driver.
        /// </summary>
        private bool useDriverCommands = true;

        private ConfigApiClient? configurationClient; // Store the MIP version of the client

        public DeviceDataCollectionService()
        {
            configurationClient = new ConfigApiClient();

            // The configuration client talks to the master site's management server, so the MIP
            // environment must be set up before this constructor runs.
            var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
            configurationClient.ServerAddress = serverId!.ServerHostname;
            configurationClient.Serverport = serverId.Serverport;
            configurationClient.Initialize();

            deviceDiagnosticsStateService = new DeviceDiagnosticsStateService();

            // Order matters: the CGI service runs first and fills properties such as
            // PackageManager that AcapParameterService reads.
            parameterServices.Add(new ParameterCgiService());
            parameterServices.Add(new AcapParameterService());

            // An unreadable stored state is replaced by an empty one, so every device is collected
            // again on the next run.
            try
            {
                deviceDiagnosticsState = deviceDiagnosticsStateService.Load();
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                deviceDiagnosticsState = new DeviceDiagnosticsState();
            }
        }


        /// <summary>
        /// Stores the ACAP install states of multiple devices, enables retrieval with
        /// <see cref="GetAcapInstallStates()" />.
        /// </summary>
        /// <param name="acapInstallStateList">List of ACAP install states to be stored.</param>
        public void SetAcapInstallStates(IList<AcapInstallState> acapInstallStateList)
        {
            // Without a logged-on application nothing is stored, and the stored state stays as it
            // was.
            if (EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                deviceDiagnosticsState.AcapInstallStates.UpdateStates(acapInstallStateList.ToList());

                try
                {
                    // Only MIP server, communication and argument failures are logged here; any
                    // other exception from Save reaches the caller.
                    deviceDiagnosticsStateService.Save(deviceDiagnosticsState);
                }
                catch (Exception ex) when (ex is ServerFaultMIPException or CommunicationMIPException or ArgumentMIPException)
                {
                    Log.Error("Failed to save diagnostics state: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Gets the ACAP install states of multiple devices, <see cref="SetAcapInstallStates" /> must be called
        /// first.
        /// </summary>
        /// <returns><see cref="IList{AcapInstallState}" />.</returns>
        public IList<AcapInstallState> GetAcapInstallStates()
        {
            // Returns the live list held by the state, not a copy; before any states are stored
            // this is whatever the loaded or new state holds.
            return deviceDiagnosticsState.AcapInstallStates.States;
        }

        /// <summary>
        /// Collects diagnostics data of the supplied devices, such as IP address, device model and of the custom applications.
        /// </summary>
        /// <param name="deviceList">List of devices to collect data from.</param>
        public async Task StartAsync(IList<Device> deviceList, CancellationToken ct)
        {
            // A new id per run lets the tracked events of one run be grouped together.
            batchId = Guid.NewGuid().ToString();

            try
            {
                IHardwareConfigurationService hardwareConfigurationService = new HardwareConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                List<DeviceState> deviceStates = await DeviceStateService.Instance.GetStatesAsync(deviceList, ct);

                foreach (var deviceState in deviceStates)
                {
                    // Cancellation is checked only between devices; a device already being
                    // collected finishes first.
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }
                    var hardwareItem = (VideoOS.ConfigurationAPI.ConfigurationItem)deviceState.Device.UserData;
                    var isVapixDriver = hardwareConfigurationService.IsTelvonexDevice(hardwareItem);
                    // A camera is preferred; the hardware's speaker is used only when no channel-0
                    // camera resolves.
                    var deviceFqid = FindFirstCameraFromHardware(hardwareItem) as FQID;

                    if (deviceFqid == null)
                    {
                        deviceFqid = FindFirstSpeakerFromHardware(hardwareItem);
                    }

                    if (deviceFqid != null)
                    {
                        // Give XProtect server an opportunity to read device details, to prevent error popups about authentication.
                        try
                        {
                            await deviceState.Device.RequestDeviceDetailsAsync();
                            // The id is a hash of the serial number, so the same physical device
                            // keeps its timestamp across runs and hardware entries.
                            var deviceId = GetDeviceId(deviceState.Device);
                            if (ShouldCollect(deviceId))
                            {
                                await CollectDeviceInformationAsync(deviceState, hardwareItem, deviceFqid, isVapixDriver);
                                // The timestamp is written only after collection returns, so a
                                // device whose collection throws is tried again on the next run.
                                deviceDiagnosticsState.DeviceTimestampMap[deviceId] = DateTime.Now;
                                // Saving after each device keeps progress if the run is cancelled
                                // or fails midway.
                                deviceDiagnosticsStateService.Save(deviceDiagnosticsState);
                                // Spaces out requests so devices are queried one per second at
                                // most.
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }
                        catch(InvalidOperationException ex) when (ex.Message.Contains("Invoke"))
                        {
                        }
                        catch (FaultException<UnauthorizedAccessFault>)
                        {
                            // Insufficient user rights, ignore and continue to next device.
                        }
                        catch (FaultException<ServerExceptionFault>)
                        {
                        }
                    }
                }
            }
            catch (TimeoutException ex)
            {
                // These outer catches end the whole run; devices after the failing one are not
                // collected until the next run.
                Log.Error("Timeout occurred during device data collection.", ex);
            }
            catch (HttpRequestException ex)
            {
                Log.Error("A network error occurred during device data collection.", ex);
            }
            catch (ServerFaultMIPException ex)
            {
                // SMTP not working or something in relation with it.
                Log.Error("Failed to save diagnostics state", ex);
            }
            catch (MIPException ex)
            {
                Log.Error("A MIP exception occurred during device data collection.", ex);
            }
            catch (Exception) when (!EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                // Error in device collection takes down a lot of things
                // Ignored when logged out, problem is log in service timecoming out of range and such.
            }
        }

        /// <summary>
        /// Checks if user has required permissions.
        /// For now we only check if the user has the Management Server GENERIC_READ permission.
        /// The core tasks is to get device states and detailed information about devices.
        /// </summary>
        /// <returns>A boolean that describes if the current user has permissions to do the tasks.</returns>
        public bool CheckPermissions()
        {
            try
            {
                // Any failure while reading roles or permissions counts as no permission.
                IUserConfigurationService userConfigurationService = new
                UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                foreach (var role in userConfigurationService.GetMyRoles())
                {
                    if (userConfigurationService.HasPermission(role, "Management Server", "GENERIC_READ"))
                    {
                        return true;
                    }
                }
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// Determines whether data collection should be performed for a specific device.
        /// This is based on the last collection timestamp and a predefined collection interval.
        /// </summary>
        /// <param name="deviceId">The unique identifier of the device.</param>
        /// <returns>True if data should be collected, otherwise false.</returns>
        private bool ShouldCollect(string deviceId)
        {
            if (deviceDiagnosticsState.DeviceTimestampMap.ContainsKey(deviceId))
            {
                // Check if the current time is more than the collection interval from the last collection time
                var lastCollection = deviceDiagnosticsState.DeviceTimestampMap[deviceId];
                // Strictly greater: with a 14-day interval, a device collected 14 days ago to the
                // minute is skipped until that span is exceeded.
                return DateTime.Now - lastCollection > collectionInterval;
            }
            return true; // No previous data collection recorded for this device, thus collect data now
        }

        /// <summary>
        /// Collects detailed information about a device and optionally tracks it.
        /// </summary>
        /// <param name="deviceState">The state of the device.</param>
        /// <param name="hardwareItem">The configuration item representing the device's hardware.</param>
        /// <param name="fqid">The fully qualified ID of the device.</param>
        /// <param name="isVapixDriver">Indicates if the device uses Vapix drivers.</param>
        private async Task CollectDeviceInformationAsync(DeviceState deviceState, VideoOS.ConfigurationAPI.ConfigurationItem hardwareItem, FQID fqid, bool isVapixDriver)
        {
            var propertyCollection = new PropertyCollection("Device Info");
            var device = deviceState.Device;
            // Add basic device information
            propertyCollection.AddProperty("DeviceModel", TrackerHelper.FindModel(device.Model));
            // Properties are added in order; later steps read values such as FirmwareVersion and
            // Online set by the parameter services.
            propertyCollection.AddProperty("SecurityOption", device.SecurityOptions.ToString());
            propertyCollection = GetMetadataSettings(hardwareItem, propertyCollection);


            // Add online status of non-Vapix drivers.
            if (deviceState.DeviceStatus == Telvonex.OptimizerCommon.Util.DeviceState.DeviceStatus.NotResponding)
            {
                propertyCollection.AddProperty("Online", "No");
            }
            else if (isVapixDriver)
            {
                try
                {
                    propertyCollection = await FetchPropertiesAsync(fqid, propertyCollection);
                }
                catch (TypeLoadException)
                {
                    if (useDriverCommands)
                    {
                        useDriverCommands = false;
                        propertyCollection = await FetchPropertiesAsync(fqid, propertyCollection);
                    }
                }
                // PackageManager is only an internal flag for AcapParameterService and is dropped
                // before tracking.
                if (propertyCollection.Properties.ContainsKey("PackageManager"))
                {
                    propertyCollection.Properties.Remove("PackageManager");
                }
                // ACAP install state is recorded only when the fetch reported the device online;
                // it is saved with the state by the caller.
                if (propertyCollection.TryGetValue("Online", out var isOnline) && isOnline == "Yes")
                {
                    // Create and update ACAP install state
                    AcapInstallState newAcapInstallState = CreateAcapInstallState(propertyCollection, device);
                    List<AcapInstallState> stateList = new List<AcapInstallState> { newAcapInstallState };
                    deviceDiagnosticsState.AcapInstallStates.UpdateStates(stateList);
                }
            }
            else if (deviceState.DeviceStatus == Telvonex.OptimizerCommon.Util.DeviceState.DeviceStatus.OK)
            {
                propertyCollection.AddProperty("Online", "Yes");
            }
            else
            {
                propertyCollection.AddProperty("Online", "Maybe");
            }

            // Track the collected information
            if (Telvonex.OptimizerCommon.Settings.DeviceDataCollectionEnabled && Telvonex.ApplicationTracking.TrackerFactory.Enabled)
            {
                TrackPropertyCollection(propertyCollection, batchId, GetDeviceId(device));
            }
        }

        private PropertyCollection GetMetadataSettings(ConfigurationItem hardwareItem, PropertyCollection propertyCollection)
        {
            try
            {
                // Stays "none" when the hardware has no metadata folder or item; "enabled" or
                // "disabled" follows the metadata item's enable flag.
                string motionValue = "none";
                var metadataFolder = configurationClient!.GetChildItems(hardwareItem.Path)
                                                            .FirstOrDefault(c => c.ItemType == "MetadataFolder");

                if (metadataFolder != null)
                {
                    var metadataItem = configurationClient.GetChildItems(metadataFolder.Path)
                                                            .FirstOrDefault(i => i.ItemType == "Metadata");

                    if (metadataItem != null)
                    {
                        motionValue = metadataItem.EnableProperty.Enabled ? "enabled" : "disabled";
                        var deviceSettingsFolder = metadataItem.Path + "/DeviceDriverSettingsFolder";
                        var deviceDriverSettings = configurationClient.GetChildItems(deviceSettingsFolder)?
                                                            .FirstOrDefault(s => s.ItemType == "DeviceDriverSettings");

                        if (deviceDriverSettings != null)
                        {
                            var streamItem = deviceDriverSettings.Children?.FirstOrDefault(s => s.ItemType == "Stream");
                            var metadataProps = streamItem?.Properties;
                            if (metadataProps != null)
                            {
                                // Only the first stream property whose key contains the folder
                                // name is used, and empty values are left out.
                                var eventValues = metadataProps.FirstOrDefault(p => p.Key.Contains("/MetadataEvents/"))?.Value;
                                if (!string.IsNullOrEmpty(eventValues))
                                {
                                    propertyCollection.AddProperty("MetadataEvents", eventValues);
                                }
                                var analyticsValues = metadataProps.FirstOrDefault(p => p.Key.Contains("/MetadataAnalytics/"))?.Value;
                                if (!string.IsNullOrEmpty(analyticsValues))
                                {
                                    propertyCollection.AddProperty("MetadataAnalytics", analyticsValues);
                                }
                            }
                        }
                    }
                }

                propertyCollection.AddProperty("MetadataDevice", motionValue);
            }
            catch (Exception ex)
            {
                // Any failure is reported and the collection is returned with whatever was added
                // so far, possibly without MetadataDevice.
                Tracker.Instance.TrackError("Device Collection Error Metadata", ex);
            }
            return propertyCollection;
        }

        // Helper method to extract AcapInstallState
        private AcapInstallState CreateAcapInstallState(PropertyCollection propertyCollection, Device device)
        {
            var acapList = new List<AcapVersion>();
            propertyCollection.Properties.TryGetValue("Architecture", out string? architecture);
            propertyCollection.Properties.TryGetValue("FirmwareVersion", out string? firmwareVersion);
            propertyCollection.Properties.TryGetValue("HardwareID", out string? hardwareID);

            foreach (var child in propertyCollection.Collections.Where(p => p.Name == "ACAP Info"))
            {
                // Entries without a positive numeric AcapNumber are skipped, which drops every
                // package-manager entry since those carry "0".
                if (child.Properties.TryGetValue("AcapNumber", out string? acapNumberStr) &&
                    int.TryParse(acapNumberStr, out int acapNumber) &&
                    acapNumber > 0 &&
                    child.Properties.TryGetValue("AcapVersion", out string? version))
                {
                    acapList.Add(new AcapVersion(acapNumber, version));
                }
            }

            return new AcapInstallState(acapList, device.SerialNumber, DateTime.Now, architecture, firmwareVersion, hardwareID);
        }


        private void TrackPropertyCollection(PropertyCollection propertyCollection, string batchId, string deviceId)
        {
            // Collections without properties send no event of their own, but their children are
            // still walked.
            if (propertyCollection.Properties.Count > 0)
            {
                // These properties are only added when the propertycollection is finshed.
                propertyCollection.AddProperty("BatchId", batchId);
                // Added to every non-empty collection, so each child event can be joined back to
                // its device and run.
                propertyCollection.AddProperty("DeviceId2", deviceId);
                Tracker.Instance.TrackEvent(propertyCollection.Name, propertyCollection.Properties);
            }

            foreach (var child in propertyCollection.Collections)
            {
                TrackPropertyCollection(child, batchId, deviceId);
            }
        }

        private async Task<PropertyCollection> FetchPropertiesAsync(FQID fqid, PropertyCollection propertyCollection)
        {
            try
            {
                // Create a new device driver because the class is not relyable, some functions is not available even if they should be.
                IDeviceDriver deviceDriver = CreateDeviceDriver(fqid);

                foreach (var service in parameterServices)
                {
                    propertyCollection = await service.FetchAsync(deviceDriver, propertyCollection);
                }
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("XML"))
            {
                // Report a comunication issue with the device to app insights as an exception with the invalid XML data in the message
                bool newerFirmware = false;
                propertyCollection.Properties.TryGetValue("DeviceModel", out string? model);
                if (propertyCollection.Properties.TryGetValue("FirmwareVersion", out string? firmware))
                {
                    if (Version.TryParse(firmware, out Version version))
                    {
                        // For example firmware "11.2.0" has Major 11, so IsError is added;
                        // "10.12.1" does not get it.
                        newerFirmware = version.Major >= 11;
                    }
                }

                var properties = new Dictionary<string, string>
                {
                    {"ErrorInfo", "DeviceModel: " + model + ", Firmware: " + firmware }
                };
                if (newerFirmware)
                {
                    properties.Add("IsError", newerFirmware.ToString());
                }
                Tracker.Instance.TrackEvent("Device Collection API error", properties);
            }
            catch (PathNotFoundMIPException) { } // We couldn't read the FQID, happens if you have manually setup devices for example.
            catch (DeviceDriverException) { } // Device is unreachable.

            return propertyCollection;
        }

        // OSP doesn't work for H265 with DeviceDriver, we have to use Driver Commands then
        private IDeviceDriver CreateDeviceDriver(FQID fqid)
        {
            IDeviceDriver deviceDriver;
            if (useDriverCommands)
            {
                deviceDriver = CameraAssistantDeviceDriverFactory.GetCompatibleDriverFromDevice(fqid);
            }
            else
            {
                deviceDriver = new DeviceDriver(NetworkDeviceFactory.Create(fqid));
            }

            // Driver logging is turned off for diagnostics traffic.
            deviceDriver.LoggingEnabled = false;
            return deviceDriver;
        }

        private string GetDeviceId(Device device)
        {
            // The fixed suffix is part of the hashed input, so changing it gives every device a
            // new id and triggers collection of all devices again.
            string initialId = device.SerialNumber + "PodracersBeställaLunch";
            return HashUtil.GetHashedId(initialId);
        }

        private VideoOS.Platform.FQID FindFirstCameraFromHardware(VideoOS.ConfigurationAPI.ConfigurationItem hardwareItem)
        {
            try
            {
                var cameraFolder = configurationClient!.GetChildItems(hardwareItem.Path)
                                            .FirstOrDefault(c => c.ItemType == "CameraFolder");
                if (cameraFolder == null)
                {
                    return null;
                }

                // Only a camera whose Channel property is "0" is chosen; a camera without a
                // Channel property throws NullReferenceException, caught below as none found.
                var camera = configurationClient.GetChildItems(cameraFolder.Path)
                    .FirstOrDefault(c => c.ItemType == "Camera" && c.Properties.Where(p => p.Key == "Channel").FirstOrDefault().Value == "0");

                if (camera == null)
                {
                    // No camera found
                    return null;
                }

                var idProperty = camera.Properties.FirstOrDefault(c => c.Key == "Id");
                if (idProperty?.Value == null)
                {
                    // The camera don't have any id???
                    return null;
                }

                // A Guid that cannot be parsed throws FormatException, which is rethrown by the
                // general catch below.
                return VideoOS.Platform.Configuration.Instance.GetItem(new Guid(idProperty.Value), VideoOS.Platform.Kind.Camera)?.FQID;
            }
            catch (NullReferenceException)
            {
                // In VMS 2023 R1 EA10, there are null throws when switching hardware.
                return null;
            }
            catch (Exception ex)
            {
                // In this version, the only exception happens when devicedriver device is removed.
                if (ex.GetType().Name == "GetServerConfigurationException")
                {
                    Log.Error("Camera from hardware failed (" + hardwareItem.DisplayName + "): " + ex.Message);
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

        private VideoOS.Platform.FQID FindFirstSpeakerFromHardware(VideoOS.ConfigurationAPI.ConfigurationItem hardwareItem)
        {
            try
            {
                var speakerFolder = configurationClient!.GetChildItems(hardwareItem.Path)
                                           .FirstOrDefault(c => c.ItemType == "SpeakerFolder");

                if (speakerFolder == null)
                {
                    return null;
                }

                // Unlike cameras, the first speaker is taken regardless of channel.
                var speaker = configurationClient.GetChildItems(speakerFolder.Path)
                    .FirstOrDefault(c => c.ItemType == "Speaker");

                if (speaker == null)
                {
                    // No speaker found
                    return null;
                }

                var idProperty = speaker.Properties.FirstOrDefault(c => c.Key == "Id");
                if (idProperty?.Value == null)
                {
                    // The speaker don't have any id???
                    return null;
                }

                return VideoOS.Platform.Configuration.Instance.GetItem(new Guid(idProperty.Value), VideoOS.Platform.Kind.Speaker)?.FQID;
            }
            catch (NullReferenceException)
            {
                // In VMS 2023 R1 EA10, there are null throws when switching hardware.
                return null;
            }
            catch (Exception ex)
            {
                // In this version, the only exception happens when devicedriver device is removed.
                if (ex.GetType().Name == "GetServerConfigurationException")
                {
                    Log.Error("Speaker from hardware failed (" + hardwareItem.DisplayName + "): " + ex.Message);
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

    }

}
