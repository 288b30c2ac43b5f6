// Stand-in for the VMS SDK (VideoOS.*): raised when the VMS server failed to carry out a request. See the README.
using System;

namespace VideoOS.Platform
{
    public class ServerFaultMIPException : MIPException
    {
        public ServerFaultMIPException(string message) : base(message)
        {
        }

        public ServerFaultMIPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
