/*
 * Wraps an Organization as OrganizationSetup; OrganizationData nests this as Data.
 */
namespace CameraAssistantExtension.SiteController.Private
{
    class Data
    {
        public Organization OrganizationSetup { get; set; }
    }
}
