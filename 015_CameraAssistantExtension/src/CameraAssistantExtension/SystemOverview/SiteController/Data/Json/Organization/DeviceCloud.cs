/*
 * Serves both levels of the DevicesPartOfSite reply. The outer DeviceCloud wraps the list, and
 * each inner entry carries the id, name, serial and address that the query selects.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization
{
    internal class DeviceCloud
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("serial")]
        public string? Serial { get; set; }

        [JsonProperty("address")]
        public string? Address { get; set; }

        [JsonProperty("devices")]
        public List<DeviceCloud>? Devices { get; set; }
    }
}
