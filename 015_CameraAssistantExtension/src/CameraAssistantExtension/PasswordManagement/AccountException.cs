/*
 * Exception type the account code throws when a device reply or the server's stored credentials do
 * not match what was expected. It has the standard constructor set, including serialization.
 */
using System;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.PasswordManagement
{
    [Serializable]
    public class AccountException : Exception
    {
        public AccountException() { }
        public AccountException(string message) : base(message) { }
        public AccountException(string message, Exception inner) : base(message, inner) { }
        protected AccountException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
