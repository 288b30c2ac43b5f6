/*
 * Holds one device as merged from its status and default views by DeviceManagementService. Each
 * property maps to the JSON key named on it, and every property stays writable after construction.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    public class DeviceResourceComplete
    {
        [JsonConstructor]
        public DeviceResourceComplete(
            string id,
            string defaultViewEtag,
            string model,
            bool online,
            string fwVersion,
            string serialNumber,
            int configurableDoors,
            DeviceError deviceError,
            string host,
            int port,
            string name,
            string user)
        {
            Id = id;
            DefaultViewETag = defaultViewEtag;
            Model = model;
            Online = online;
            FwVersion = fwVersion;
            SerialNumber = serialNumber;
            ConfigurableDoors = configurableDoors;
            DeviceError = deviceError;
            Host = host;
            Port = port;
            Name = name;
            User = user;
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Filled from the eTag key, which after merging holds the default view's etag because the
        /// status view's value is cleared first.
        /// </summary>
        [JsonProperty("eTag")]
        public string DefaultViewETag { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        /// <summary>
        /// Stays false when the JSON has no online entry.
        /// </summary>
        [JsonProperty("online")]
        public bool Online { get; set; }

        [JsonProperty("fwVersion")]
        public string FwVersion { get; set; }

        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("configurableDoors")]
        public int ConfigurableDoors { get; set; }

        /// <summary>
        /// Null when the merged JSON has no deviceError entry.
        /// </summary>
        [JsonProperty("deviceError")]
        public DeviceError DeviceError { get; set; }

        [JsonProperty("host")]
        public string Host { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("user")]
        public string User { get; set; }
    }
}
