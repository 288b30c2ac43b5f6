// Stand-in for the VMS SDK (VideoOS.*): an error a driver reports to the framework. See the README.
using System;

namespace VideoOS.Platform.DriverFramework.Exceptions
{
    public class MIPDriverException : Exception
    {
        public MIPDriverException(string message) : base(message)
        {
        }
    }
}
