/*
 * Base of the driver's exception family. DeviceDriver also throws it directly for 503 replies,
 * transport failures and any WebException left unmapped, wrapping the WebException as the inner
 * exception.
 */
namespace Telvonex.OptimizerCommon.Network
{
    using System;

    [Serializable]
    public class DeviceDriverException : Exception
    {
        public DeviceDriverException()
        {
        }

        public DeviceDriverException(string message) : base(message)
        {
        }

        public DeviceDriverException(string message, Exception inner) : base(message, inner)
        {
        }

        protected DeviceDriverException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
