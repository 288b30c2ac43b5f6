/*
 * Marks a WebSocket failure as an authentication failure; because it derives from
 * SecureEntryWsException, handlers catching that type also catch this one.
 */
using System;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    [Serializable]
    public class SecureEntryWsAuthenticationException : SecureEntryWsException
    {
        public SecureEntryWsAuthenticationException() : base()
        {
        }

        public SecureEntryWsAuthenticationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
