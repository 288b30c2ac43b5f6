/*
 * PEM text of the signed MQTT certificate returned by provisioning.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Provision
{
    internal class ScMqttCert
    {
        [JsonProperty("pem")]
        public string? Pem { get; set; }
    }
}
