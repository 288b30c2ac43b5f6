/*
 * Exception type for version mismatches; the message may be left out and is then null.
 */
using System;

namespace Telvonex.OptimizerCommon.Persistence
{
    [Serializable]
    public class IncompatibleVersionException : Exception
    {
        public IncompatibleVersionException(string message = null) : base(message)
        {
        }
    }
}
