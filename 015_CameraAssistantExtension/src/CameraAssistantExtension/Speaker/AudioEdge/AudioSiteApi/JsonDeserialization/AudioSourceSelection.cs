/*
 * Links one audio source into a destination config with an integer priority and an enabled flag. A
 * JSON null for the flag is skipped and leaves it false.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    public class AudioSourceSelection
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string ObjectType { get; set; }

        [JsonProperty("prio")]
        public int Prio { get; set; }

        [JsonProperty("enabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled { get; set; }

        [JsonProperty("source")]
        public AudioSource Source { get; set; }
    }
}
