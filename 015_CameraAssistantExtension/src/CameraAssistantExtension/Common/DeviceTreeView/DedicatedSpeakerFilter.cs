using CameraAssistantExtension.DeviceBrowser;
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    /// <summary>
    /// Keeps the speakers that are devices of their own, not the audio outputs of cameras.
    /// </summary>
    internal class DedicatedSpeakerFilter : IDeviceFilter
    {
        public string Name => "Dedicated Speaker Filter";

        public bool IsMatch(Device device)
        {
            return device.DeviceType == DeviceType.Speaker;
        }
    }
}
