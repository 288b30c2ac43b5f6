/*
 * List entry that wraps a single Device node under its devices key.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Devices
{
    internal class Item
    {
        [JsonProperty("devices")]
        public Device? Devices { get; set; }
    }
}
