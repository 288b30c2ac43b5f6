using System;
using System.Threading;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// One request that reached a SimpleMessageServer. The cookie names the request in the
    /// responses; the token is cancelled when the client gives the request up.
    /// </summary>
    public class DataReceivedEventArgs<T> : EventArgs
    {
        public DataReceivedEventArgs(FQID source, T data, string cookie, CancellationToken cancellationToken)
        {
            Source = source;
            Data = data;
            Cookie = cookie;
            CancellationToken = cancellationToken;
        }

        public FQID Source { get; }
        public T Data { get; }
        public string Cookie { get; }
        public CancellationToken CancellationToken { get; }
    }
}
