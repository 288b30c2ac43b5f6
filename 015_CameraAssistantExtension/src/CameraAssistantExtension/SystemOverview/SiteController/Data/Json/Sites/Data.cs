/*
 * Data part of the ListSites reply, holding one Organization.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites
{
    internal class Data
    {
        [JsonProperty("organization")]
        public Organization? Organization { get; set; }
    }
}
