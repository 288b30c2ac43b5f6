/*
 * Enumerates four status values; Uninitialized is zero, so it's the default.
 */
namespace CameraAssistantExtension.PasswordManagement
{
    internal enum StatusType
    {
        Uninitialized = 0,
        Running,
        Error,
        Done
    };
}
