using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json
{
    /// <summary>
    /// A target of the audio manager server: the site, a zone or a destination. Children holds
    /// the ids of the targets below it.
    /// </summary>
    public class TargetDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        /// <summary>
        /// "site", "zone" or "destination".
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("children")]
        public List<string> Children { get; set; } = new List<string>();
    }
}
