// Stand-in for the VMS SDK (VideoOS.*): raised when the item or path asked for does not exist. See the README.
using System;

namespace VideoOS.Platform
{
    public class PathNotFoundMIPException : MIPException
    {
        public PathNotFoundMIPException(string message) : base(message)
        {
        }

        public PathNotFoundMIPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
