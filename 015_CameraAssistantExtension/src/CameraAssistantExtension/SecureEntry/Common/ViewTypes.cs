/*
 * Kinds of view: folder, native view, or web view.
 */
namespace CameraAssistantExtension.SecureEntry.Common
{
    internal enum ViewTypes
    {
        Folder,
        Native,
        WebView
    }
}
