/*
 * Maps the discoverAndAddDevices result object inside the reply's data part.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.DiscoverAndAddDevices
{
    internal class Data
    {
        [JsonProperty("discoverAndAddDevices")]
        public DiscoverAndAddDevices? DiscoverAndAddDevices { get; set; }
    }
}
