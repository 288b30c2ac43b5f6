/*
 * Top-level setupOrganization reply, mapping only its data part.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization
{
    internal class SetupRoot
    {
        [JsonProperty("data")]
        public SetupData? Data { get; set; }
    }
}
