/*
 * Serves both the GetOrganization and the SetupOrganization replies, which use different keys for
 * the same data.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization
{
    internal class Organization
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        [JsonProperty("devices")]
        public DeviceCloud? Devices { get; set; }

        /// <summary>
        /// Write-only alias that lets the setup reply's organizationId fill Id. The ca_certificate
        /// alias below does the same for CaCertificate.
        /// </summary>
        [JsonProperty("organizationId")]
        public string? OrganizationId { set { Id = value; } }

        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("caCertificate")]
        public CaCertificate? CaCertificate { get; set; }

        [JsonProperty("ca_certificate")]
        public CaCertificate? Ca_certificate { set { CaCertificate = value; } }
    }
}
