/*
 * Data part of the ListOrganizations reply, mapping the organizationsV3 object.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.OrganizationV3
{
    internal class Data
    {
        [JsonProperty("organizationsV3")]
        public OrganizationsV3? OrganizationsV3 { get; set; }
    }
}
