/*
 * Top-level organization query reply, mapping only the data part.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization
{
    internal class Root
    {
        [JsonProperty("data")]
        public Data? Data { get; set; }
    }
}
