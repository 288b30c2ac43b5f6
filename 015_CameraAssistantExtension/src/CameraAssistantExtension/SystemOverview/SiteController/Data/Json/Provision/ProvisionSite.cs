/*
 * The three signed certificates from the provisionSite mutation, each a PEM wrapper that matches
 * the scServerCert, scMqttCert and scCaCert fields the mutation selects.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Provision
{
    internal class ProvisionSite
    {
        [JsonProperty("scServerCert")]
        public ScServerCert? ScServerCert { get; set; }

        [JsonProperty("scMqttCert")]
        public ScMqttCert? ScMqttCert { get; set; }

        [JsonProperty("scCaCert")]
        public ScCaCert? ScCaCert { get; set; }
    }
}
