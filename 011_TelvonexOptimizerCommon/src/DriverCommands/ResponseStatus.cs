/*
 * Outcome of a driver command. Success has the value zero, so a default-initialized status reads
 * as Success; the other values name empty, denied, unsupported, transport and server failures.
 */
namespace Telvonex.OptimizerCommon.DriverCommands
{
    public enum ResponseStatus
    {
        Success,
        Empty,
        Error,
        Timeout,
        NotAllowed,
        NotSupportedByDevice,
        NotSupportedByServer,
        RemoteServerUnavailable,
        ConnectionClosed,
        ServiceUnavailable,
        MessageProcessingError,
        HttpsError,
        TokenError,
        HttpErrorCode,
        MissingEndpoint,
        PlatformTooOld,
        ResourceNotFound
    }
}
