/*
 * Describes one audio device from the site JSON by type, id and display name, with a nested status
 * that holds its IP address and serial number.
 */
using Newtonsoft.Json;
using System;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    public class AudioDevice
    {
        [JsonProperty("type")]
        public string ObjectType { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("niceName")]
        public string Name { get; set; }

        [JsonProperty("status")]
        public AudioDeviceStatus Status { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so it binds only to a JSON field spelled like the
        /// property itself.
        /// </summary>
        public Guid MilestoneObjectId { get; set; }
    }

    public class AudioDeviceStatus
    {
        [JsonProperty("ipAddress")]
        public string IpAddress { get; set; }

        [JsonProperty("serialNumber")]
        public string SerialNumber { get; set; }
    }
}
