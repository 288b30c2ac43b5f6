/*
 * Represents a zone as a tree. ChildZones holds nested AudioZone objects of the same shape, so
 * Json.NET builds the hierarchy to whatever depth the JSON has.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi.JsonDeserialization
{
    public class AudioZone
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("niceName")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("tags")]
        public List<string> Tags { get; set; }

        /// <summary>
        /// The doubled parentheses only group the argument; the key is still site.
        /// </summary>
        [JsonProperty(("site"))]
        public AudioSite Site { get; set; }

        [JsonProperty("childZones")]
        public List<AudioZone> ChildZones { get; set; }

        [JsonProperty("childDevices")]
        public List<AudioDevice> ChildDevices { get; set; }

        /// <summary>
        /// Nested destination settings, bound from destinationConfig.
        /// </summary>
        [JsonProperty("destinationConfig")]
        public AudioDestinationConfig DestinationConfig { get; set; }
    }
}
