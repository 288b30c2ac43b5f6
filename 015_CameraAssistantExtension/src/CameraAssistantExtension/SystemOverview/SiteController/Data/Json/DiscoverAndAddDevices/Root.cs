/*
 * Top-level reply for discoverAndAddDevices, with a nullable errors list of the shared Error type
 * and nullable data.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.DiscoverAndAddDevices
{
    internal class Root
    {
        [JsonProperty("errors")]
        public List<CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Error.Error>? Errors { get; set; }
        [JsonProperty("data")]
        public Data? Data { get; set; }
    }
}
