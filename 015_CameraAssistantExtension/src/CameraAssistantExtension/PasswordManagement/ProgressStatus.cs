/*
 * Progress of an operation: uninitialized, running, error, or done.
 */
namespace CameraAssistantExtension.PasswordManagement
{
    internal enum ProgressStatus
    {
        Uninitialized,
        Running,
        Error,
        Done
    }
}
