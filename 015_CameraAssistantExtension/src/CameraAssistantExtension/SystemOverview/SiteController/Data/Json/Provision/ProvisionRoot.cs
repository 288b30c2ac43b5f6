/*
 * Top-level provisioning reply. A lowercase data key also binds here through Newtonsoft's
 * case-insensitive matching.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Provision
{
    internal class ProvisionRoot
    {
        [JsonProperty(PropertyName = "Data")]
        public DataProvision? Data { get; set; }
    }
}
