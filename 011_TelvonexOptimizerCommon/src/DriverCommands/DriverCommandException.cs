using System;
using System.Runtime.Serialization;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// A driver command failed; ResponseStatus tells how. It is a device driver error, so callers
    /// that handle those handle it too.
    /// </summary>
    [Serializable]
    public class DriverCommandException : DeviceDriverException
    {
        public DriverCommandException(string message, ResponseStatus responseStatus) : base(message)
        {
            ResponseStatus = responseStatus;
        }

        protected DriverCommandException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            ResponseStatus = (ResponseStatus)info.GetInt32(nameof(ResponseStatus));
        }

        public ResponseStatus ResponseStatus { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(ResponseStatus), (int)ResponseStatus);
            base.GetObjectData(info, context);
        }
    }
}
