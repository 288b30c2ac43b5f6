/*
 * Wraps the localIPs items list, which is null if the reply has no items key.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites
{
    internal class LocalIPs
    {
        [JsonProperty("items")]
        public List<Item>? Items { get; set; }
    }
}
