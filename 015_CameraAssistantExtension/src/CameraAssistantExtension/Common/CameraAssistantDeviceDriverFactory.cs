using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

namespace CameraAssistantExtension.Common
{
    /// <summary>
    /// Builds the driver that reaches a device through the VMS's driver commands, which work for
    /// every stream setup (direct access does not, e.g. with H.265). Where the VMS lacks the
    /// driver-command types, the call throws TypeLoadException and callers fall back to a direct
    /// <see cref="DeviceDriver" />.
    /// </summary>
    internal static class CameraAssistantDeviceDriverFactory
    {
        public static IDeviceDriver GetCompatibleDriverFromDevice(FQID deviceFqid)
        {
            return new DriverCommandSender(deviceFqid);
        }
    }
}
