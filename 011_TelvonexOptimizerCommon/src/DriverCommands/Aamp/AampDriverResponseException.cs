using System;
using System.Net;

namespace Telvonex.OptimizerCommon.DriverCommands.Aamp
{
    /// <summary>
    /// The Aamp driver answered a command with a status other than OK.
    /// </summary>
    [Serializable]
    public class AampDriverResponseException : Exception
    {
        public AampDriverResponseException(string message, HttpStatusCode statusCode)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
