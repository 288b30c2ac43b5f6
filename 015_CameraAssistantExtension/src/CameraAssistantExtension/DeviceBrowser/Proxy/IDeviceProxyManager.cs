/*
 * Returns a proxy device for a given device, and terminates all proxies in one call.
 */
using Telvonex.OptimizerCommon.Util;
using System.Threading.Tasks;

namespace CameraAssistantExtension.DeviceBrowser.Proxy
{
    internal interface IDeviceProxyManager
    {
        Task<Device> GetProxyDeviceAsync(Device device);
        Task TerminateAllAsync();
    }
}
