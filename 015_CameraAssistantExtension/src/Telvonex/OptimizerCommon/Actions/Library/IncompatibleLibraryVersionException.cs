using System;

namespace Telvonex.OptimizerCommon.Actions.Library
{
    /// <summary>
    /// The stored action preset library was written by a newer version than this one reads.
    /// </summary>
    [Serializable]
    public class IncompatibleLibraryVersionException : Exception
    {
        public IncompatibleLibraryVersionException(string message)
            : base(message)
        {
        }
    }
}
