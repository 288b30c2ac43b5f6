/*
 * Error categories for the audio pro feature, with Unknown as the default value.
 */
namespace CameraAssistantExtension.Speaker.Pro
{
    internal enum AudioProErrorTypes
    {
        Unknown,
        Browser,
        ConnectionError,
        NotConfigured,
    }
}
