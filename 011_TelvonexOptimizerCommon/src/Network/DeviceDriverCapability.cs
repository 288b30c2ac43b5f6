/*
 * Bit flags that tell which optional request features a device driver offers.
 */
using System;

namespace Telvonex.OptimizerCommon.Network
{
    [Flags]
    public enum DeviceDriverCapability
    {
        None = 0,
        ContentType = 1 << 0,
        BinaryPost = 1 << 1,
        CustomMethod = 3,
        DirectAccess = 1 << 2
    }
}
