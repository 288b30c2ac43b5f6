/*
 * Empty view model selected for the native VMS integration view.
 */
namespace CameraAssistantExtension.SecureEntry.Management.ViewModels
{
    internal class VmsIntegrationVM
    {
        public VmsIntegrationVM()
        {
        }
    }
}
