/*
 * Tracks a step-two import as in progress, done or failed.
 */
namespace CameraAssistantExtension.SiteDesigner.UI.Step2
{
    internal enum Step2ImportStatus
    {
        InProgress,
        Done,
        Error
    }
}
