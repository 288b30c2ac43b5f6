/*
 * Carries a certificate as PEM text; Organization exposes one as CaCertificate.
 */
namespace CameraAssistantExtension.SiteController.Private
{
    class CaCertificate
    {
        public string Pem { get; set; }
    }
}
