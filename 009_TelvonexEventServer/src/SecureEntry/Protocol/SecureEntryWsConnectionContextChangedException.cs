/*
 * Raised by SendMessageAsync when the connection context a caller passed no longer matches the
 * current socket; handlers for SecureEntryWsException catch it too.
 */
using System;
using System.ComponentModel;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    [Serializable]
    [Localizable(false)]
    public class SecureEntryWsConnectionContextChangedException : SecureEntryWsException
    {
        public SecureEntryWsConnectionContextChangedException()
            : base("Connection context changed")
        {
        }

        public SecureEntryWsConnectionContextChangedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
