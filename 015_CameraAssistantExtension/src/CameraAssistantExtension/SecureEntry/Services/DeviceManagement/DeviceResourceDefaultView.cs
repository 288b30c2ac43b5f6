/*
 * Device fields returned by the add and update calls, holding the connection settings and the
 * current etag.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    internal class DeviceResourceDefaultView
    {
        [JsonConstructor]
        public DeviceResourceDefaultView(
            string id,
            string eTag,
            string host,
            int port,
            string name,
            string user)
        {
            Id = id;
            ETag = eTag;
            Host = host;
            Port = port;
            Name = name;
            User = user;
        }

        /// <summary>
        /// On serialization, a null Id or ETag is left out of the JSON, while the other properties
        /// are written even when null.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("eTag", NullValueHandling = NullValueHandling.Ignore)]
        public string ETag { get; set; }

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
