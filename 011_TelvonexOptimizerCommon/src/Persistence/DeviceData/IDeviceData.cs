/*
 * A stored value of type T paired with its UTC timestamp.
 */
using System;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    public interface IDeviceData<T>
    {
        DateTime TimestampUtc { get; }
        T Value { get; }
    }
}
