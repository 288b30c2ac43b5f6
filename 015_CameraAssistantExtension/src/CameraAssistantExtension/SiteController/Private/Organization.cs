/*
 * Describes an organization by its id and name, together with its CA certificate.
 */
namespace CameraAssistantExtension.SiteController.Private
{
    class Organization
    {
        public string OrganizationId { get; set; }
        public string Name { get; set; }
        public CaCertificate CaCertificate { get; set; }
    }
}
