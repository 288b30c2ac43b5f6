/*
 * Holds the list of organization items, which is null when the key is missing.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.OrganizationV3
{
    internal class OrganizationsV3
    {
        [JsonProperty("items")]
        public List<Item>? Items { get; set; }
    }
}
