// Stand-in for the VMS SDK (VideoOS.*): raised when the base of the SDK's errors. See the README.
using System;

namespace VideoOS.Platform
{
    public class MIPException : Exception
    {
        public MIPException(string message) : base(message)
        {
        }

        public MIPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
