/*
 * Carries the data part of a device-add status reply, holding one task group.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.AddedDeviceStatus
{
    internal class Data
    {
        [JsonProperty("taskGroup")]
        public TaskGroup? TaskGroup { get; set; }
    }
}
