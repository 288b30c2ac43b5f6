/*
 * Describes one audio source read from JSON. Nested Site and Device objects are filled from their
 * own keys, using the same attribute mapping.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi.JsonDeserialization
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
        public string Type { get; set; }

        [JsonProperty("class")]
        public string Class { get; set; }

        [JsonProperty("latency")]
        public string Latency { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore skips the setter when the JSON value is null, so Enabled stays
        /// false instead of failing to convert null to bool.
        /// </summary>
        [JsonProperty("enabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled { get; set; }

        /// <summary>
        /// The same null rule as Enabled applies, so a null gainOffset leaves this false.
        /// </summary>
        [JsonProperty("gainOffset", NullValueHandling = NullValueHandling.Ignore)]
        public bool GainOffset { get; set; }

        [JsonProperty("tags")]
        public List<string> Tags { get; set; }

        [JsonProperty("site")]
        public AudioSite Site { get; set; }

        /// <summary>
        /// A nested object bound from the device key.
        /// </summary>
        [JsonProperty("device")]
        public AudioDevice Device { get; set; }
    }
}
