using System;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Common;
using VideoOS.Platform;

namespace CameraAssistantExtension.DeviceBrowser.Util
{
    /// <summary>
    /// Builds the driver that talks to a device. With driver commands (the default) requests go
    /// through the VMS's recording server, which works for every stream setup; where the VMS lacks
    /// them, or when the caller asks for direct access, the device is called at its own address
    /// with the credentials the VMS holds for it.
    /// </summary>
    internal static class DeviceCommunicationHelper
    {
        public static async Task<IDeviceDriver> CreateDeviceDriverAsync(Device device, bool useDriverCommands = true)
        {
            // Host, credentials and security options are only known once the details are loaded.
            await device.RequestDeviceDetailsAsync();

            FQID fqid = device.CameraFqid ?? device.UserData as FQID;
            if (useDriverCommands && fqid != null)
            {
                try
                {
                    return CameraAssistantDeviceDriverFactory.GetCompatibleDriverFromDevice(fqid);
                }
                catch (TypeLoadException)
                {
                    // No driver commands in this VMS: talk to the device directly.
                }
            }

            var securityOptions = (Telvonex.OptimizerCommon.Network.SecurityOptions)(device.SecurityOptions ?? Telvonex.OptimizerCommon.Util.SecurityOptions.None);
            return new DeviceDriver(new NetworkDevice(device.Host, device.UserName, device.Password, device.HttpPort, device.HttpsPort, securityOptions));
        }
    }
}
