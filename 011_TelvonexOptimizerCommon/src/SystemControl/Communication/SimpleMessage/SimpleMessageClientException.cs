using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// Thrown on the client when a server answered a request with an error; SourceErrors holds the
    /// error of each answering server by its end point.
    /// </summary>
    public class SimpleMessageClientException : Exception
    {
        public SimpleMessageClientException(string message, IDictionary<FQID, SimpleMessageError> sourceErrors)
            : base(message)
        {
            SourceErrors = sourceErrors;
        }

        public IDictionary<FQID, SimpleMessageError> SourceErrors { get; }
    }
}
