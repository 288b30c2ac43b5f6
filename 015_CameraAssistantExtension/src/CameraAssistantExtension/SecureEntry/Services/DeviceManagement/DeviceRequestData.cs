/*
 * JSON payload for a device request. Host, port, name, user and password are written under
 * lower-case keys, while Id is left out of the JSON and used only in code. The JsonConstructor
 * attribute lets Newtonsoft fill these read-only properties when it deserializes.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    internal class DeviceRequestData
    {
        [JsonConstructor]
        public DeviceRequestData(string id, string host, int port, string name, string user, string password)
        {
            Id = id;
            Host = host;
            Port = port;
            Name = name;
            User = user;
            Password = password;
        }

        [JsonIgnore]
        public string Id { get; }

        [JsonProperty("host")]
        public string Host { get; }

        [JsonProperty("port")]
        public int Port { get; }

        [JsonProperty("name")]
        public string Name { get; }

        [JsonProperty("user")]
        public string User { get; }

        [JsonProperty("password")]
        public string Password { get; }
    }
}
