/*
 * Task group from the device-add status reply, holding its id, a list of Status entries and a size
 * count.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json
{
    internal class TaskGroup
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        [JsonProperty("status")]
        public List<Status>? Status { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }
    }
}
