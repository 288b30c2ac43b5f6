/*
 * Data part of an organization query, holding one Organization object.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization
{
    internal class Data
    {
        [JsonProperty("organization")]
        public Organization? Organization { get; set; }
    }
}
