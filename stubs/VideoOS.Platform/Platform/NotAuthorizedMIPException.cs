// Stand-in for the VMS SDK (VideoOS.*): raised when the user may not do what was asked. See the README.
using System;

namespace VideoOS.Platform
{
    public class NotAuthorizedMIPException : MIPException
    {
        public NotAuthorizedMIPException(string message) : base(message)
        {
        }

        public NotAuthorizedMIPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
