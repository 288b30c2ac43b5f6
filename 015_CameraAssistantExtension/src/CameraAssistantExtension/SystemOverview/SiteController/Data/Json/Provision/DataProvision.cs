/*
 * Data part of the provisioning reply. Newtonsoft falls back to case-insensitive name matching, so
 * a provisionSite key also binds here.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Provision
{
    internal class DataProvision
    {
        [JsonProperty(PropertyName = "ProvisionSite")]
        public ProvisionSite? ProvisionSite { get; set; }
    }
}
