/*
 * An exception type for refused or failed configuration API calls, carrying the usual message and
 * inner-exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// A configuration API call was refused or failed.
    /// </summary>
    [Serializable]
    public class ConfigApiException : Exception
    {
        public ConfigApiException()
        {
        }

        public ConfigApiException(string message) : base(message)
        {
        }

        public ConfigApiException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// This constructor is used to rebuild the exception when it is deserialized, since the
        /// class is marked Serializable.
        /// </summary>
        protected ConfigApiException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
