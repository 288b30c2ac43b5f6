/*
 * Holds an organization CA certificate as a PEM text string.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization
{
    internal class CaCertificate
    {
        [JsonProperty("pem")]
        public string? Pem { get; set; }
    }
}
