/*
 * Holds three CSR PEM strings, matching the three CSR arguments that GetSignedCertificate takes.
 */
namespace CameraAssistantExtension.SystemOverview.SiteController.Data
{
    internal class SiteControllerCertificates
    {
        public string? ServerCSRPem { get; set; }
        public string? MqttCSRPem { get; set; }
        public string? CaCSRPem { get; set; }
    }
}
