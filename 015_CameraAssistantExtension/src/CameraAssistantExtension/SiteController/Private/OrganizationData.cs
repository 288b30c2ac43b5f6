/*
 * Outermost wrapper: its Data holds the Organization as OrganizationSetup.
 */
namespace CameraAssistantExtension.SiteController.Private
{
    class OrganizationData
    {
        public Data Data { get; set; }
    }
}
