/*
 * Event data that pairs a received envelope with the context of the connection it arrived on, so
 * that acks can be sent back on that same connection.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data;
using System;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    internal class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(SecureEntryWsEnvelope envelope, string connectionContext)
        {
            Envelope = envelope;
            ConnectionContext = connectionContext;
        }

        public SecureEntryWsEnvelope Envelope { get; }

        public string ConnectionContext { get; }
    }
}
