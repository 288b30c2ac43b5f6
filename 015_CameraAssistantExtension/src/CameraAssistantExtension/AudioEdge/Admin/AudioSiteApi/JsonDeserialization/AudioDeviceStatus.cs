/*
 * Holds a device's status as read by Newtonsoft.Json. Each property binds to the key named in its
 * attribute, so renaming a property keeps the mapping, but editing the attribute string changes
 * it.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi.JsonDeserialization
{
    public class AudioDeviceStatus
    {
        [JsonProperty("connectionState")]
        public string ConnectionState { get; set; }

        [JsonProperty("ipAddress")]
        public string IpAddress { get; set; }

        [JsonProperty("hostName")]
        public string HostName { get; set; }

        /// <summary>
        /// The JSON key is mac, not macAddress.
        /// </summary>
        [JsonProperty("mac")]
        public string MacAddress { get; set; }

        [JsonProperty("firmwareVersion")]
        public string FirmwareVersion { get; set; }

        [JsonProperty("product")]
        public string Product { get; set; }

        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Binds to compatibilityStatus and stays a raw string, without any parsing into set
        /// values.
        /// </summary>
        [JsonProperty("compatibilityStatus")]
        public string Compatibility { get; set; }
    }
}
