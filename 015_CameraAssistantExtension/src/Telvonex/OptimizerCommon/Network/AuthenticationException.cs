/*
 * Thrown by DeviceDriver for a 401 reply when ForceDigest is set and the WWW-Authenticate header
 * offers no Digest scheme; it can be caught as DeviceDriverException.
 */
namespace Telvonex.OptimizerCommon.Network
{
    using System;

    [Serializable]
    public class AuthenticationException : DeviceDriverException
    {
        public AuthenticationException()
        {
        }

        public AuthenticationException(string message) : base(message)
        {
        }

        public AuthenticationException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor that the [Serializable] contract requires.
        /// </summary>
        protected AuthenticationException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
