/*
 * Thrown when the connection is refused at the socket level, meaning nothing accepted it at the
 * configured address.
 */
using System;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    [Serializable]
    public class SecureEntryWsNotAvailableException : SecureEntryWsException
    {
        public SecureEntryWsNotAvailableException()
        {
        }

        public SecureEntryWsNotAvailableException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
