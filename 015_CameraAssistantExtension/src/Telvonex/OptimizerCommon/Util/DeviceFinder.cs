/*
 * Walks the configuration tree from a path down through the management server, recording-server
 * folders, recording servers and hardware folders, turning each hardware item into a Device and
 * noting the recording server it sits under. FindAll starts the recursion in Collect, which hands
 * each hardware item to CreateDevice. The configuration client is built on first use and reused by
 * every later call on the same finder. Each Device carries OnDeviceDetailsRequest as its callback,
 * so driver settings are read only when asked for, or at once when the finder was built with
 * loadDetails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Lists the hardware under a configuration path (the whole site for "/") as devices, one per
    /// hardware; a device's UserData is its hardware configuration item. Firmware, serial number and
    /// security options come with <see cref="Device.RequestDeviceDetailsAsync" />, unless the finder
    /// loads the details at once.
    /// </summary>
    [Localizable(false)]
    public class DeviceFinder
    {
        /// <summary>
        /// Only items of these types are descended into; any other item that is not hardware ends
        /// the walk on that branch.
        /// </summary>
        private static readonly string[] ContainerTypes = { "ManagementServer", "RecordingServerFolder", "RecordingServer", "HardwareFolder" };
        /// <summary>
        /// When false, devices carry an empty password and the configuration API is not asked for
        /// one.
        /// </summary>
        private readonly bool getPasswords;
        private readonly bool loadDetails;
        /// <summary>
        /// Built lazily by Client and reused for every lookup this finder makes.
        /// </summary>
        private ConfigApiClient client;

        public DeviceFinder(bool getPasswords, bool loadDetails = false)
        {
            this.getPasswords = getPasswords;
            this.loadDetails = loadDetails;
        }

        /// <summary>
        /// Other makers' hardware is left out unless includeOtherManufacturers is set; it is then
        /// listed as a generic device.
        /// </summary>
        public IList<Device> FindAll(string path = "/", bool includeOtherManufacturers = false)
        {
            var devices = new List<Device>();
            // When the path resolves to nothing, the returned list stays empty.
            var start = Client.GetItem(path);
            if (start != null)
            {
                Collect(start, null, includeOtherManufacturers, devices);
            }
            return devices;
        }

        /// <summary>
        /// Connects to the master site's management server the first time it is read.
        /// </summary>
        private ConfigApiClient Client
        {
            get
            {
                if (client == null)
                {
                    var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
                    client = new ConfigApiClient { ServerAddress = serverId.ServerHostname, Serverport = serverId.Serverport };
                    client.Initialize();
                }
                return client;
            }
        }

        private void Collect(ConfigurationItem item, ConfigurationItem recordingServer, bool includeOtherManufacturers, List<Device> devices)
        {
            // Hardware is a leaf: its child devices are not visited, so each hardware item yields
            // at most one device.
            if (item.ItemType == "Hardware")
            {
                var device = CreateDevice(item, recordingServer, includeOtherManufacturers);
                if (device != null)
                {
                    devices.Add(device);
                }
                return;
            }
            if (!ContainerTypes.Contains(item.ItemType))
            {
                return;
            }
            // A null child list is treated as empty.
            foreach (var child in Client.GetChildItems(item.Path) ?? new ConfigurationItem[0])
            {
                // The recording server is passed down so hardware nested in folders below it still
                // knows its host; above any recording server it stays null.
                Collect(child, item.ItemType == "RecordingServer" ? item : recordingServer, includeOtherManufacturers, devices);
            }
        }

        private Device CreateDevice(ConfigurationItem hardware, ConfigurationItem recordingServer, bool includeOtherManufacturers)
        {
            var model = ConfigApiHelper.GetProperty(hardware, "Model")?.Value;
            // The model decides the device type; hardware from other makers is dropped, or kept as
            // DeviceType.Generic when includeOtherManufacturers is set.
            if (!DeviceHelper.IsTelvonexDevice(model, out var deviceType, out _))
            {
                if (!includeOtherManufacturers)
                {
                    return null;
                }
                deviceType = DeviceType.Generic;
            }

            // An address starting with "https" can only update httpsPort, and any other address
            // only httpPort; the other port keeps its default.
            int httpPort = 80;
            int httpsPort = 443;
            var address = ConfigApiHelper.GetProperty(hardware, "Address")?.Value ?? string.Empty;
            var host = address.StartsWith("https")
                ? DeviceHelper.GetHostFromAddress(address, ref httpsPort)
                : DeviceHelper.GetHostFromAddress(address, ref httpPort);
            // Firmware and serial number start empty and security options start null; the details
            // callback fills them in later.
            var device = new Device(hardware.DisplayName,
                ConfigApiHelper.GetProperty(hardware, "Id")?.Value,
                deviceType,
                host,
                recordingServer != null ? ConfigApiHelper.GetProperty(recordingServer, "HostName")?.Value : null,
                model,
                string.Empty,
                string.Empty,
                ConfigApiHelper.GetProperty(hardware, "UserName")?.Value,
                getPasswords ? Utility.GetPassword(hardware, Client) : string.Empty,
                httpPort,
                httpsPort,
                null,
                new List<FolderData>(),
                null,
                hardware,
                OnDeviceDetailsRequest);
            // With loadDetails the caller gets the completed copy right away, at the cost of one
            // more configuration request per hardware item.
            return loadDetails ? OnDeviceDetailsRequest(device, EventArgs.Empty) : device;
        }

        /// <summary>
        /// Reads the hardware's driver settings: the MAC address is the serial number, plus firmware,
        /// HTTPS and authentication type.
        /// </summary>
        private Device OnDeviceDetailsRequest(object sender, EventArgs e)
        {
            // The sender must be a Device whose UserData is the hardware item set by CreateDevice.
            var device = (Device)sender;
            var hardware = (ConfigurationItem)device.UserData;
            string serialNumber = string.Empty, firmwareVersion = string.Empty;
            int httpsPort = device.HttpsPort;
            var securityOptions = SecurityOptions.None;
            // Driver settings are looked up by the hardware's Id; when the item or its children
            // are missing, no property is read and the defaults above are kept.
            var settings = Client.GetItem("HardwareDriverSettings[" + ConfigApiHelper.GetProperty(hardware, "Id")?.Value + "]");
            foreach (var property in settings?.Children?.FirstOrDefault()?.Properties ?? new Property[0])
            {
                if (property.Key.StartsWith("hardware/MacAddress/"))
                {
                    // Colons are dropped, so AA:BB:CC:DD:EE:FF becomes AABBCCDDEEFF.
                    serialNumber = property.Value.Replace(":", string.Empty);
                }
                else if (property.Key.StartsWith("hardware/FirmwareVersion/"))
                {
                    firmwareVersion = property.Value;
                }
                else if (property.Key.StartsWith("hardware/HTTPSPort/"))
                {
                    // A value that does not parse sets httpsPort to 0.
                    int.TryParse(property.Value, out httpsPort);
                }
                else if (property.Key.StartsWith("hardware/HTTPSEnabled/") && property.Value.ToLower() == "yes")
                {
                    // HTTPS is matched on "yes" in any case, while "Digest" below must match
                    // exactly.
                    securityOptions |= SecurityOptions.ForceHttps;
                }
                else if (property.Key.StartsWith("hardware/AuthenticationType/") && property.Value == "Digest")
                {
                    securityOptions |= SecurityOptions.ForceDigest;
                }
            }

            // Returns a new Device rather than changing the one passed in, marked complete by the
            // last argument; the password is read again when getPasswords is set.
            return new Device(device.Name, device.Id, device.DeviceType, device.Host, device.RecordingServerHost, device.Model,
                firmwareVersion, serialNumber, device.UserName, getPasswords ? Utility.GetPassword(hardware, Client) : device.Password,
                device.HttpPort, httpsPort, device.ParentFolder, device.RelatedFolders, securityOptions, hardware,
                device.DetailsRequestCallback, true);
        }
    }
}
