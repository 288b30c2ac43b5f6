using System;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// An error a server reported for a request. The code is a name the caller can compare, for
    /// example a SecureConnectionError name; FullDetails holds the whole exception text.
    /// </summary>
    [Serializable]
    public class SimpleMessageError
    {
        public SimpleMessageError(string errorCode, string message, string fullDetails)
        {
            ErrorCode = errorCode;
            Message = message;
            FullDetails = fullDetails;
        }

        public string ErrorCode { get; }
        public string Message { get; }
        public string FullDetails { get; }
    }
}
