using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.DeviceBrowser.Proxy;

namespace CameraAssistantExtension.DeviceBrowser.UI.Util
{
    /// <summary>
    /// Builds the addresses the browser opens for a device; a proxied device is reached at its
    /// proxy's address.
    /// </summary>
    internal static class UrlHandler
    {
        /// <summary>
        /// The device's own web page, where its settings are made.
        /// </summary>
        public static string GetCameraSettingsUrl(Device device)
        {
            return device is IProxyDevice proxyDevice ? proxyDevice.ProxyAddress : device.Address;
        }
    }
}
