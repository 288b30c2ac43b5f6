/*
 * Holds a destination's id, type, enabled flag and source selections as audio site JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    public class AudioDestinationConfig
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string ObjectType { get; set; }

        /// <summary>
        /// A JSON null here is skipped, so the flag stays false instead of failing to convert.
        /// </summary>
        [JsonProperty("enabled", NullValueHandling = NullValueHandling.Ignore)]
        public bool Enabled { get; set; }

        [JsonProperty("sourceSelections")]
        public List<AudioSourceSelection> SourceSelections { get; set; }
    }
}
