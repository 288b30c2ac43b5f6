// Stand-in for the VMS SDK (VideoOS.*): raised when the VMS answered a request with an error. See the README.
using System;

namespace VideoOS.Platform
{
    public class ErrorMIPException : MIPException
    {
        public ErrorMIPException(string message) : base(message)
        {
        }

        public ErrorMIPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
