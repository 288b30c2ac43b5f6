/*
 * Organization from ListSites, with its id, its name and a Site wrapper whose own Sites list holds
 * the actual sites.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites
{
    internal class Organization
    {
        [JsonProperty("id")]
        public string? Id { get; set; }
        [JsonProperty("name")]
        public string? Name { get; set; }
        [JsonProperty("sites")]
        public Site? Sites { get; set; }
    }
}
