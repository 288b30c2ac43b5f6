/*
 * Error categories: unknown, browser, or disconnected.
 */
namespace CameraAssistantExtension.SecureEntry.Common
{
    internal enum SecureEntryErrorTypes
    {
        Unknown,
        Browser,
        Disconnected
    }
}
