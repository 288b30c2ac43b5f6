/*
 * Exception type that DeviceConfigurationItems throws to wrap any failure on an interconnected
 * server, keeping the cause as InnerException.
 */
using System;

namespace Telvonex.OptimizerCommon.Administration
{
    [Serializable]
    public class InterconnectedException : Exception
    {
        public InterconnectedException()
        {
        }

        public InterconnectedException(string message) : base(message)
        {
        }

        public InterconnectedException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
