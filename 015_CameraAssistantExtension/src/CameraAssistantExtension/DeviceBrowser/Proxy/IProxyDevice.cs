/*
 * Connection details of a proxy: host, port, scheme, a combined address string, and security
 * options.
 */
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.DeviceBrowser.Proxy
{
    internal interface IProxyDevice
    {
        string ProxyHost { get; }
        int ProxyPort { get; }
        string ProxyScheme { get; }
        string ProxyAddress { get; }
        SecurityOptions ProxySecurityOptions { get; }
    }
}
