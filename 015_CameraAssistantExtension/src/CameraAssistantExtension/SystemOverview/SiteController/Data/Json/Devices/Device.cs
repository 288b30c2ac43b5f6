/*
 * Device node that can nest. Its own devices key holds child Device entries, so a reply is read as
 * a tree of any depth.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Devices
{
    internal class Device
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        [JsonProperty("moniker")]
        public string? Moniker { get; set; }

        [JsonProperty("address")]
        public string? Address { get; set; }

        [JsonProperty("devices")]
        public List<Device>? Devices { get; set; }
    }
}
