/*
 * Data wrapper whose devices key maps to a single Device node.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Devices
{
    internal class Data
    {
        [JsonProperty("devices")]
        public Device? Devices { get; set; }
    }
}
