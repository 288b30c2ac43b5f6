/*
 * Top-level ListSites reply, mapping only the data part.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites
{
    internal class Root
    {
        [JsonProperty("data")]
        public Data? Data { get; set; }
    }
}
