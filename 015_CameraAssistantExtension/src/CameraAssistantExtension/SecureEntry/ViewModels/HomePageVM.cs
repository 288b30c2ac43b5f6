/*
 * Empty view model that stands for the native Home view.
 */
namespace CameraAssistantExtension.SecureEntry.ViewModels
{
    class HomePageVM
    {
        public HomePageVM()
        {
        }
    }
}
