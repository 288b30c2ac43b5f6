/*
 * Final result of a password reset run: done, canceled, or error.
 */
namespace CameraAssistantExtension.PasswordManagement
{
    internal enum ResetPasswordsResult
    {
        Done,
        Canceled,
        Error
    }
}
