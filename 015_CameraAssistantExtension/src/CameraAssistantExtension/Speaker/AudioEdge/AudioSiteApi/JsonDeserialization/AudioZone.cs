/*
 * Models a zone of the audio site as a tree: each zone lists its child zones, devices and sinks,
 * plus its tags and destination config, all mapped from JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    public class AudioZone
    {
        public AudioZone() { }

        public AudioZone(string id, string objectType, string name = "")
        {
            Id = id;
            ObjectType = objectType;
            // An empty or omitted name is stored as null, so after this constructor Name is either
            // null or a non-empty string.
            Name = string.IsNullOrEmpty(name) ? null : name;
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("niceName")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string ObjectType { get; set; }

        [JsonProperty("tags")]
        public List<string> Tags { get; set; }

        [JsonProperty("childZones")]
        public List<AudioZone> ChildZones { get; set; }

        [JsonProperty("childDevices")]
        public List<AudioDevice> ChildDevices { get; set; }

        [JsonProperty("childSinks")]
        public List<AudioSink> ChildSinks { get; set; }

        [JsonProperty("destinationConfig")]
        public AudioDestinationConfig DestinationConfig { get; set; }
    }
}
