/*
 * Describes an audio site from the JSON by name, id and type. The leader appears twice: once as
 * flat address and serial strings, and once as a nested device. The site's version string sits
 * next to separate patch and stage strings and the API version.
 */
using Newtonsoft.Json;
using System;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    public class AudioSite
    {
        [JsonProperty("type")]
        public string ObjectType { get; set; }

        [JsonProperty("niceName")]
        public string Name { get; set; }

        [JsonProperty("leaderAddress")]
        public string LeaderAddress { get; set; }

        [JsonProperty("leaderSerialNumber")]
        public string LeaderSerialNumber { get; set; }

        [JsonProperty("leader")]
        public AudioDevice Leader { get; set; } = null;

        [JsonProperty("audioSiteVersion")]
        public string Version { get; set; }

        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("patch")]
        public string VersionPatch { get; set; }

        [JsonProperty("stage")]
        public string VersionStage { get; set; }
    }
    
}
