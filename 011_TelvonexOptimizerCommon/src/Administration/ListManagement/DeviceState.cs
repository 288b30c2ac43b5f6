using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    /// <summary>
    /// The result of checking or synchronizing lists on one device.
    /// </summary>
    public class DeviceState
    {
        public DeviceState(FQID device, bool success)
        {
            Device = device;
            Success = success;
        }

        public FQID Device { get; }

        public bool Success { get; }
    }
}
