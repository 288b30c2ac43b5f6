/*
 * Looks up a device's Configuration API items: its hardware, the device itself and, on request,
 * the hardware and device driver settings. It stores them in public properties for callers to
 * read. ConfigApiClient instances are cached in two static maps keyed "host:port", which every
 * instance shares. Each instance remembers the key it last used, so GetPassword can find the same
 * client again. When the hardware model contains the driver marker checked below, the device
 * counts as interconnected: the device id on another server is read from the local driver
 * settings, and every item is then re-read from that server through its own cached client. A
 * PopulateConfigurationItems overload must run before GetPassword or the properties.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using Log = Telvonex.LoggerRegistryConfig.Log;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    public class DeviceConfigurationItems
    {
        /// <summary>
        /// Gives the device's server host name and port when the FQID overload gets no client.
        /// </summary>
        private readonly SiteFinder siteFinder;
        /// <summary>
        /// Holds the regular server clients. It is static and keyed "address:port", so a client
        /// created here is reused by every instance for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConfigApiClient> ConfigApiClients = new ConcurrentDictionary<string, ConfigApiClient>();
        /// <summary>
        /// Holds the clients for interconnected servers. It is a plain Dictionary, so each access
        /// takes a lock on the dictionary itself, in GetPassword and in
        /// InterconnectedCommunication.
        /// </summary>
        private static readonly Dictionary<string, ConfigApiClient> InterconnectedConfigApiClients = new Dictionary<string, ConfigApiClient>();
        /// <summary>
        /// Key of the client used by the latest populate call. GetPassword relies on it to pick the
        /// same client.
        /// </summary>
        private string lastConfigApiClientsKey;
        private string lastInterconnectedConfigApiClientsKey;

        public DeviceConfigurationItems()
        {
            siteFinder = new SiteFinder();
        }

        public ConfigurationItem HardwareConfigurationItem { get; private set; }

        public ConfigurationItem HardwareSettingsConfigurationItem { get; private set; }

        public ConfigurationItem DeviceSettingsConfigurationItem { get; private set; }

        public ConfigurationItem DeviceConfigurationItem { get; private set; }

        /// <summary>
        /// Set only when PopulateDeviceSettingsConfigurationItem runs. It decides which client map
        /// GetPassword reads.
        /// </summary>
        public bool IsInterconnected { get; private set; }

        /// <summary>
        /// Passes HardwareConfigurationItem and the client stored under the last key to
        /// Utility.GetPassword. When the device is interconnected, both the hardware item and the
        /// client belong to the other server, so they match.
        /// </summary>
        public string GetPassword()
        {
            if (HardwareConfigurationItem != null)
            {
                if (IsInterconnected)
                {
                    lock (InterconnectedConfigApiClients)
                    {
                        if (!string.IsNullOrEmpty(lastInterconnectedConfigApiClientsKey) && InterconnectedConfigApiClients.ContainsKey(lastInterconnectedConfigApiClientsKey))
                        {
                            return Utility.GetPassword(HardwareConfigurationItem, InterconnectedConfigApiClients[lastInterconnectedConfigApiClientsKey]);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(lastConfigApiClientsKey) && ConfigApiClients.ContainsKey(lastConfigApiClientsKey))
                {
                    return Utility.GetPassword(HardwareConfigurationItem, ConfigApiClients[lastConfigApiClientsKey]);
                }
            }

            // Also thrown after a populate call if the remembered key has no entry in its cache.
            throw new Exception("PopulateConfigurationItems must be called before GetPassword");
        }

        /// <summary>
        /// Used when the caller already holds the hardware item and a client: the hardware item is
        /// taken as given, and the hardware driver settings are found by its "Id" property.
        /// </summary>
        public void PopulateConfigurationItems(ConfigurationItem hardwareItem, Guid deviceKind, Guid deviceId, ConfigApiClient client, bool fillHardwareSettings = false, bool fillDeviceSettings = false)
        {
            try
            {
                // Resolved first, so an unsupported kind throws before any property changes.
                string deviceType = DeviceHelper.GetDeviceTypeKindName(deviceKind);

                HardwareConfigurationItem = hardwareItem;
                // Registers the client under "address:port" so GetPassword can find it later.
                SetupConfigApiClient(client);
                if (fillHardwareSettings)
                {
                    // If there is no "Id" property, hardwareId is null and the path becomes
                    // "HardwareDriverSettings[]".
                    string hardwareId = hardwareItem.Properties.FirstOrDefault(p => p.Key.Equals("Id"))?.Value;
                    HardwareSettingsConfigurationItem = client.GetItem("HardwareDriverSettings[" + hardwareId + "]");
                }

                // If the device proves to be interconnected, this call also replaces the hardware
                // items set above.
                PopulateDeviceSettingsConfigurationItem(client, deviceId, deviceType, fillHardwareSettings, fillDeviceSettings);
            }
            catch (Exception e)
            {
                Log.Error("Failed to create valid configurationItems", e);
                throw;
            }
        }

        /// <summary>
        /// Finds the device's server through siteFinder unless a client is passed in, then reads
        /// the hardware through the device's parent path. For a Hardware FQID it stops after the
        /// hardware items, so DeviceConfigurationItem and IsInterconnected keep whatever values an
        /// earlier call left.
        /// </summary>
        public void PopulateConfigurationItems(FQID device, bool fillHardwareSettings = false, bool fillDeviceSettings = false, ConfigApiClient client = null)
        {
            try
            {
                if (client == null)
                {
                    ServerId serverIdFromFqid = siteFinder.GetServerIdFromFqid(device);

                    // Creates and initializes a client the first time this host:port is seen, and
                    // reuses it after that.
                    client = GetConfigApiClient(serverIdFromFqid.ServerHostname, serverIdFromFqid.Serverport);
                }
                else
                {
                    SetupConfigApiClient(client);
                }

                string deviceType = DeviceHelper.GetDeviceTypeKindName(device.Kind);
                PopulateHardwareConfigurationItem(client, device, deviceType, fillHardwareSettings);

                // For the "Hardware" kind the FQID is the hardware itself, so there is no separate
                // device item to read.
                if (!deviceType.Equals("Hardware"))
                {
                    PopulateDeviceSettingsConfigurationItem(client, device.ObjectId, deviceType, fillHardwareSettings, fillDeviceSettings);
                }
            }
            catch (Exception e)
            {
                Log.Error("Failed to create a valid DeviceConfigurationItems instance", e);
                throw;
            }
        }

        /// <summary>
        /// TryAdd stores the client only when the key is new. An already cached client under that
        /// key stays, although the caller goes on using the one it passed in.
        /// </summary>
        private void SetupConfigApiClient(ConfigApiClient client)
        {
            lastConfigApiClientsKey = client.ServerAddress + ":" + client.Serverport;

            ConfigApiClients.TryAdd(lastConfigApiClientsKey, client);
        }

        private void PopulateHardwareConfigurationItem(ConfigApiClient client, FQID device, string kind, bool fillHardwareSettings)
        {
            ConfigurationItem ConfigurationItem = client.GetItem(kind + "[" + device.ObjectId + "]");
            // The parent path's first bracketed text is the hardware id: "Hardware[1234]" splits
            // into "Hardware", "1234" and "", and index 1 is "1234".
            string[] parentPathArray = ConfigurationItem.ParentPath.Split(new[] { '[', ']' });
            HardwareConfigurationItem = client.GetItem("Hardware[" + parentPathArray[1] + "]");

            if (fillHardwareSettings)
            {
                HardwareSettingsConfigurationItem = client.GetItem("HardwareDriverSettings[" + parentPathArray[1] + "]");
            }
        }

        private void PopulateDeviceSettingsConfigurationItem(ConfigApiClient client, Guid deviceGuid, string kind, bool fillHardwareSettings, bool fillDeviceSettings)
        {
            // Null-safe: if there is no hardware item or no Model property, model is null and the
            // device counts as not interconnected.
            string model = HardwareConfigurationItem?.Properties?.FirstOrDefault(p => p.Key == "Model")?.Value;
            // This marker test is case-sensitive, unlike DeviceHelper.IsTelvonexDevice, which
            // lowercases both sides.
            if (!string.IsNullOrEmpty(model) && model.Contains("ICPDriverXPCO"))
            {
                IsInterconnected = true;
                try
                {
                    PopulateInterconnectedDeviceSettings(client, deviceGuid, kind, fillHardwareSettings, fillDeviceSettings);
                }
                catch (Exception e)
                {
                    // Every failure on the interconnected path is wrapped, including those
                    // InterconnectedCommunication has already logged, so callers can tell
                    // remote-server errors apart.
                    throw new InterconnectedException("Could not get device settings from interconnected server", e);
                }
            }
            else
            {
                IsInterconnected = false;
                DeviceConfigurationItem = client.GetItem(kind + "[" + deviceGuid + "]");

                if (fillDeviceSettings)
                {
                    DeviceSettingsConfigurationItem = client.GetItem("DeviceDriverSettings[" + deviceGuid + "]");
                }
            }
        }

        private void PopulateInterconnectedDeviceSettings(ConfigApiClient client, Guid device, string kind, bool fillHardwareSettings, bool fillDeviceSettings)
        {
            // Stays 80 when the hardware address carries no port.
            int port = 80;
            string address = HardwareConfigurationItem.Properties.FirstOrDefault(p => p.Key == "Address")?.Value;
            string interconnectedHost = DeviceHelper.GetHostFromAddress(address, ref port);

            ConfigurationItem interconnectedDeviceDriverSettings = client.GetItem("DeviceDriverSettings[" + device + "]");
            // The device id on the other server is the first property whose key contains
            // "DeviceID" in the first child of the local driver settings, so at least one child
            // must exist.
            string interconnectedDeviceId = interconnectedDeviceDriverSettings.Children[0].Properties.FirstOrDefault(p => p.Key.Contains("DeviceID"))?.Value;

            InterconnectedCommunication(kind, interconnectedHost, port, interconnectedDeviceId, fillHardwareSettings, fillDeviceSettings);
        }

        private void InterconnectedCommunication(string kind, string interconnectedHost, int interconnectedPort, string interconnectedDeviceId, bool fillHardwareSettings, bool fillDeviceSettings)
        {
            try
            {
                // Set before the lookup, so GetPassword targets this server even if a later step
                // throws.
                lastInterconnectedConfigApiClientsKey = interconnectedHost + ":" + interconnectedPort;
                ConfigApiClient interconnectedConfigApiClient;

                // The lock makes check-and-add atomic. Creating a client, including Initialize,
                // happens inside the lock, so other callers wait for it.
                lock (InterconnectedConfigApiClients)
                {
                    if (InterconnectedConfigApiClients.ContainsKey(lastInterconnectedConfigApiClientsKey))
                    {
                        interconnectedConfigApiClient = InterconnectedConfigApiClients[lastInterconnectedConfigApiClientsKey];
                    }
                    else
                    {
                        interconnectedConfigApiClient = CreateConfigApiClient(interconnectedHost, interconnectedPort);
                        InterconnectedConfigApiClients.Add(lastInterconnectedConfigApiClientsKey, interconnectedConfigApiClient);
                    }
                }

                ConfigurationItem interconnectedDeviceItem = interconnectedConfigApiClient.GetItem(kind + "[" + interconnectedDeviceId + "]");
                string[] parentPathArray = interconnectedDeviceItem.ParentPath.Split(new[] { '[', ']' });
                // Replaces the local hardware item with the other server's hardware, found from
                // the device's parent path as in PopulateHardwareConfigurationItem.
                HardwareConfigurationItem = interconnectedConfigApiClient.GetItem("Hardware[" + parentPathArray[1] + "]");
                DeviceConfigurationItem = interconnectedConfigApiClient.GetItem(kind + "[" + interconnectedDeviceId + "]");

                if (fillHardwareSettings)
                {
                    HardwareSettingsConfigurationItem = interconnectedConfigApiClient.GetItem("HardwareDriverSettings[" + parentPathArray[1] + "]");
                }

                if (fillDeviceSettings)
                {
                    DeviceSettingsConfigurationItem = interconnectedConfigApiClient.GetItem("DeviceDriverSettings[" + interconnectedDeviceId + "]");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Could not retrieve settings from interconnected server {interconnectedHost}:{interconnectedPort}", ex);
                throw;
            }
        }

        /// <summary>
        /// Sets lastConfigApiClientsKey as a side effect, which is how the FQID path without a
        /// client tells GetPassword which client to use.
        /// </summary>
        private ConfigApiClient GetConfigApiClient(string host, int port)
        {
            lastConfigApiClientsKey = host + ":" + port;
            if (!ConfigApiClients.TryGetValue(lastConfigApiClientsKey, out ConfigApiClient client))
            {
                client = CreateConfigApiClient(host, port);
                ConfigApiClients.TryAdd(lastConfigApiClientsKey, client);
            }

            return client;
        }

        private ConfigApiClient CreateConfigApiClient(string host, int port)
        {
            Log.Info($"Create configApiClient: {host}:{port}");
            // Initialize is called before the client is returned or cached.
            var client = new ConfigApiClient { ServerAddress = host, Serverport = port };
            client.Initialize();
            return client;
        }
    }
}
