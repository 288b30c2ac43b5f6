/*
 * PEM text of the signed server certificate returned by provisioning.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Provision
{
    internal class ScServerCert
    {
        [JsonProperty("pem")]
        public string? Pem { get; set; }
    }
}
