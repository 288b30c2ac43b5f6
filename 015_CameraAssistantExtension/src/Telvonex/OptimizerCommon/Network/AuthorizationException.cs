/*
 * Thrown by DeviceDriver for a 401 reply in every case except forced digest without a Digest
 * offer, with the WebException kept as the inner exception.
 */
namespace Telvonex.OptimizerCommon.Network
{
    using System;

    [Serializable]
    public class AuthorizationException : DeviceDriverException
    {
        public AuthorizationException()
        {
        }

        public AuthorizationException(string message) : base(message)
        {
        }

        public AuthorizationException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor that the [Serializable] contract requires.
        /// </summary>
        protected AuthorizationException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
