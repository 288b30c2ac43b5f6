/*
 * Pairs a Device with a free-text description; both are set once in the constructor and are
 * read-only after that.
 */
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.OperatorControls.Services
{
    internal class DeviceEventArgs
    {
        public DeviceEventArgs(Device device, string description)
        {
            Device = device;
            Description = description;
        }

        public Device Device { get; }

        public string Description { get; }
    }
}
