/*
 * Top-level reply that maps only data and has no errors list.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Devices
{
    internal class Root
    {
        [JsonProperty("data")]
        public Data? Data { get; set; }
    }
}
