/*
 * Maps one audio site JSON object onto string properties. Several property names differ from their
 * keys, so the attribute, not the name, decides the binding.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi.JsonDeserialization
{
    public class AudioSite
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// niceName binds to Name, as in the other site types.
        /// </summary>
        [JsonProperty("niceName")]
        public string Name { get; set; }

        [JsonProperty("leaderAddress")]
        public string LeaderAddress { get; set; }

        [JsonProperty("leaderSerialNumber")]
        public string LeaderSerialNumber { get; set; }

        /// <summary>
        /// Version, VersionPatch and VersionStage come from three separate keys and are not
        /// combined here.
        /// </summary>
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
