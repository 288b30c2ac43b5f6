/*
 * Account operations passed to SetAccountAsync: add or reset.
 */
namespace CameraAssistantExtension.PasswordManagement
{
    internal enum AccountAction
    {
        Add,
        Reset,
    }
}
