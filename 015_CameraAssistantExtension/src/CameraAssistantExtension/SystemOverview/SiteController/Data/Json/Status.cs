/*
 * Status entry of a task group, holding a status string, a size, and an entityIds list that is
 * null when absent.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json
{
    internal class Status
    {
        [JsonProperty("status")]
        public string? DeviceStatus { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }

        [JsonProperty("entityIds")]
        public List<string>? EntityIDs { get; set; }
    }
}
