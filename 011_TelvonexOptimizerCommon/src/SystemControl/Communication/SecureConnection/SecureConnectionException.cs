using System;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    /// <summary>
    /// A secure connection failed for the reason ErrorType names.
    /// </summary>
    public class SecureConnectionException : Exception
    {
        public SecureConnectionException(SecureConnectionError errorType, Exception innerException = null)
            : base($"Secure connection failed: {errorType}", innerException)
        {
            ErrorType = errorType;
        }

        public SecureConnectionError ErrorType { get; }
    }
}
