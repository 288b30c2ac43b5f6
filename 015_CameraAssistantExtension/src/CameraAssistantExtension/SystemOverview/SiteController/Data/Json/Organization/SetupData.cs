/*
 * Data part of the setupOrganization mutation reply, read into the shared Organization class.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization
{
    internal class SetupData
    {
        [JsonProperty("setupOrganization")]
        public Organization? SetupOrganization { get; set; }
    }
}
