/*
 * A named predicate over devices, applied through a browser's SetFilter.
 */
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.DeviceBrowser
{
    internal interface IDeviceFilter
    {
        string Name { get; }
        bool IsMatch(Device device);
    }
}
