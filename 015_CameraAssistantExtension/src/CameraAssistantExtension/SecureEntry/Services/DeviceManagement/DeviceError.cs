/*
 * An error reported for a device, read from JSON with its numeric code under code and its text
 * under msg.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    public class DeviceError
    {
        [JsonConstructor]
        public DeviceError(int code, string message)
        {
            Code = code;
            Message = message;
        }

        [JsonProperty("code")]
        public int Code { get; }

        [JsonProperty("msg")]
        public string Message { get; }
    }
}
