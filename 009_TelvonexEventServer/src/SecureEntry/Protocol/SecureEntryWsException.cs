/*
 * Base exception for this WebSocket protocol; it derives from AggregateException, so catch blocks
 * for AggregateException also catch it and its subclasses.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    [Serializable]
    public class SecureEntryWsException : AggregateException
    {
        public SecureEntryWsException()
        {
        }

        public SecureEntryWsException(string message) : base(message)
        {
        }

        public SecureEntryWsException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SecureEntryWsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
