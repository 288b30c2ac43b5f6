using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json
{
    /// <summary>
    /// A visual profile of the audio manager server: the text shown on displays while paging.
    /// </summary>
    public class VisualProfileDto
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("textMessage")]
        public string TextMessage { get; set; }

        [JsonProperty("isDefaultForPaging")]
        public bool IsDefaultForPaging { get; set; }

        [JsonProperty("isDefaultAndEnabledForPaging")]
        public bool IsDefaultAndEnabledForPaging { get; set; }
    }
}
