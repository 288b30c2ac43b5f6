using Telvonex.MipSdkExtensions.Definitions.Security;
using VideoOS.Platform;

namespace Telvonex.MipSdkExtensions.Definitions
{
    /// <summary>
    /// The operations of Telvonex.MipSdkExtensions.exe, called over its IPC channel. Connect logs
    /// the helper on as one user; the audit calls then write to the VMS audit log as that user.
    /// </summary>
    public interface IMipSdkExtensions
    {
        string Status { get; }

        SecurityResponse Connect(LoginInfo loginInfo, SecurityChallenge challenge);

        void Exit();

        void AuditRegisterDictionary(string culture, string version, string application, string component,
            SerializableDictionary<string, SerializableLogMessage> logMessages, string resourceType);

        void AuditEntry(string userSid, string application, string component, string messageId, Item relatedItem,
            SerializableDictionary<string, string> parameters, string permissionState);
    }
}
