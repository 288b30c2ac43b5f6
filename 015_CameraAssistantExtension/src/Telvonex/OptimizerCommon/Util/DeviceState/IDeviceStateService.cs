/*
 * Device status values, and a service that returns a state for each listed device, refreshing
 * states unless told not to.
 */
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    enum DeviceStatus
    {
        OK,
        NotResponding,
        Unknown
    }

    internal interface IDeviceStateService
    {
        List<DeviceState> GetStates(IList<Device> deviceList, bool refreshStates = true);
    }
}
