/*
 * Result of discoverAndAddDevices, of which only the returned groupId string is read.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.DiscoverAndAddDevices
{
    internal class DiscoverAndAddDevices
    {
        [JsonProperty("groupId")]
        public string? GroupId { get; set; }
    }
}
