/*
 * Holds the items list, where each Item wraps one Device tree.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Devices
{
    internal class Organizations
    {
        [JsonProperty("items")]
        public List<Item>? Items { get; set; }
    }
}
