/*
 * Raised by DeviceDriver for a 301, 302, 303, 307 or 308 reply, because the driver turns automatic
 * redirects off and treats such replies as failures.
 */
namespace Telvonex.OptimizerCommon.Network
{
    using System;

    [Serializable]
    public class RedirectionException : DeviceDriverException
    {
        public RedirectionException()
        {
        }

        public RedirectionException(string message) : base(message)
        {
        }

        public RedirectionException(string message, Exception inner) : base(message, inner)
        {
        }

        protected RedirectionException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
