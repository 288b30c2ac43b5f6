/*
 * Represents an audio sink from the site JSON, linking its id, type and display name to the device
 * it belongs to and to the destination config that selects its sources.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    public class AudioSink
    {
        [JsonProperty("type")]
        public string ObjectType { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("niceName")]
        public string Name { get; set; }

        [JsonProperty("device")]
        public AudioDevice Device { get; set; }

        [JsonProperty("destinationConfig")]
        public AudioDestinationConfig DestinationConfig { get; set; }
    }
}
