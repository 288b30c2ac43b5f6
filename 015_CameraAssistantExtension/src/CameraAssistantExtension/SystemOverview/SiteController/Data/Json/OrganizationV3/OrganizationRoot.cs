/*
 * Top-level ListOrganizations reply, which has no errors list.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.OrganizationV3
{
    internal class OrganizationRoot
    {
        [JsonProperty("data")]
        public Data? Data { get; set; }
    }
}
