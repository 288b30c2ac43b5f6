/*
 * PEM text of the site controller CA certificate returned by provisioning.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Provision
{
    internal class ScCaCert
    {
        [JsonProperty("pem")]
        public string? Pem { get; set; }
    }
}
