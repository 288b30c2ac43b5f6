using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json
{
    /// <summary>
    /// Answer of "api/serverInfo": the API versions the server speaks and what it is.
    /// </summary>
    public class ServerInfoDto
    {
        [JsonProperty("apiVersions")]
        public List<string> ApiVersions { get; set; } = new List<string>();

        [JsonProperty("serverVersion")]
        public string ServerVersion { get; set; }

        [JsonProperty("siteName")]
        public string SiteName { get; set; }

        [JsonProperty("trialActive")]
        public bool TrialActive { get; set; }
    }
}
