namespace Telvonex.Osc.Data
{
    /// <summary>
    /// The error codes the device sends in <see cref="Error.Code"/>.
    /// </summary>
    public enum ErrorCode
    {
        Unknown = 0,
        ConnectionFailed = 1,
        InvalidLocale = 2,
        NoSuchGroup = 3,
    }

    /// <summary>
    /// The request error codes under the names the callers use.
    /// </summary>
    public static class RequestErrorCodes
    {
        public const ErrorCode CONNECTION_FAILED = ErrorCode.ConnectionFailed;
    }
}
