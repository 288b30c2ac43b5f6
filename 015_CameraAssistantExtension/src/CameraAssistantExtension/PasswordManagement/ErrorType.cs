/*
 * Outcomes of an account operation: no error, a null driver, a connection failure, two account
 * error kinds, or cancellation.
 */
namespace CameraAssistantExtension.PasswordManagement
{
    internal enum ErrorType
    {
        NoError,
        ErrorNullDriver,
        ErrorConnection,
        ErrorAccountDevice,
        ErrorAccountMilestone,
        ErrorCanceled,
    }
}
