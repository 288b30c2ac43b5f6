/*
 * Device filter whose match is true only for devices of type Output; every other type, including
 * ones this code does not list, fails the match.
 */
using CameraAssistantExtension.DeviceBrowser;
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    /// <summary>
    /// Keeps the output devices.
    /// </summary>
    internal class OutputDeviceFilter : IDeviceFilter
    {
        public string Name => "Output Device Filter";

        public bool IsMatch(Device device)
        {
            return device.DeviceType == DeviceType.Output;
        }
    }
}
