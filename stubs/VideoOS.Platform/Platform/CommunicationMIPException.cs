// Stand-in for the VMS SDK (VideoOS.*): raised when the VMS server could not be reached. See the README.
using System;

namespace VideoOS.Platform
{
    public class CommunicationMIPException : MIPException
    {
        public CommunicationMIPException(string message) : base(message)
        {
        }

        public CommunicationMIPException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
