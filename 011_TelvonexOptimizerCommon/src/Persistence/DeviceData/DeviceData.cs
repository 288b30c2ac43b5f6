using System;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    /// <summary>
    /// A value read from a device and when it was read.
    /// </summary>
    public class DeviceData<T> : IDeviceData<T>
    {
        public DeviceData(DateTime timestampUtc, T value)
        {
            TimestampUtc = timestampUtc;
            Value = value;
        }

        public DateTime TimestampUtc { get; }

        public T Value { get; }
    }
}
