using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// The state of a device
    /// </summary>
    public class DeviceState
    {
        /// <summary>
        /// The device
        /// </summary>
        public Device Device { get; }

        /// <summary>
        /// Current device status for the device
        /// </summary>
        public DeviceStatus DeviceStatus { get; }

        /// <summary>
        /// If the device is disabled or not according to underlying system
        /// </summary>
        public bool IsDisabled { get; }

        public DeviceState(Device device, DeviceStatus deviceStatus, bool isDisabled)
        {
            Device = device;
            DeviceStatus = deviceStatus;
            IsDisabled = isDisabled;
        }
    }
}
