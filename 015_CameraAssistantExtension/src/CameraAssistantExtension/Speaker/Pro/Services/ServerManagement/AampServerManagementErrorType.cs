/*
 * Failure categories for server management. Unknown is the default value, and most of the other
 * categories are specific to the Aamp connection.
 */
namespace CameraAssistantExtension.Speaker.Pro.Services.ServerManagement
{
    internal enum AampServerManagementErrorType
    {
        Unknown,
        NoDriver,
        AampNoConnection,
        AampUnsafeServerCertificate,
        AampAuthentication,
        AampForbidden,
        AampError
    }
}
