/*
 * Causes a secure connection can fail with; GenericError is zero, the default when unset.
 */
namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    public enum SecureConnectionError
    {
        GenericError,
        AccessDenied,
        AuthenticationFailure,
        ServerNotAvailable,
        ServerNotInstalled,
        UnsupportedVMSVersion,
        ServerNotTrusted
    }
}
