/*
 * Raised by DeviceDriver for a 404 reply; it derives from DeviceDriverException.
 */
namespace Telvonex.OptimizerCommon.Network
{
    using System;
    using System.ComponentModel;

    [Serializable]
    [Localizable(isLocalizable: false)]
    public class NotFoundException : DeviceDriverException
    {
        /// <summary>
        /// DeviceDriver uses this constructor, so the 404's WebException is not attached as the
        /// inner exception.
        /// </summary>
        public NotFoundException() : base("Resource not found")
        {
        }

        public NotFoundException(string message) : base(message)
        {
        }

        public NotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        protected NotFoundException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
