/*
 * Describes an audio source from the JSON by id, display name, registered name, type and class,
 * plus the device that provides it. The JSON key "class" is mapped onto the Class property because
 * class is a C# keyword.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    public class AudioSource
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("niceName")]
        public string Name { get; set; }

        [JsonProperty("registeredName")]
        public string RegisteredName { get; set; }

        [JsonProperty("type")]
        public string ObjectType { get; set; }

        [JsonProperty("class")]
        public string Class { get; set; }

        [JsonProperty("device")]
        public AudioDevice Device { get; set; }
    }
}
