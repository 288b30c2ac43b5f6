// Stand-in for the VMS SDK (VideoOS.*): raised when a request named something the VMS does not accept. See the README.
using System;

namespace VideoOS.Platform
{
    public class ArgumentMIPException : MIPException
    {
        public ArgumentMIPException(string message) : base(message)
        {
        }

        public ArgumentMIPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
