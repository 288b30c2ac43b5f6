/*
 * Serializable exception type that carries only an optional message.
 */
using System;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig
{
    [Serializable]
    public class IncompatibleVersionException : Exception
    {
        /// <summary>
        /// With no argument, the message is null and Exception supplies its default text.
        /// </summary>
        public IncompatibleVersionException(string message = null) : base(message) { }
    }
}
