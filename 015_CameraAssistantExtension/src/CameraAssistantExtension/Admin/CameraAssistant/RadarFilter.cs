using CameraAssistantExtension.DeviceBrowser;
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.Admin.CameraAssistant
{
    /// <summary>
    /// Picks radar devices by model name prefix.
    /// </summary>
    internal class RadarFilter : IDeviceFilter
    {

        /// <summary>
        /// unique name for filter
        /// </summary>
        public string Name => "Radar Filter";

        /// <summary>
        /// Checker function if model is radar
        /// </summary>
        /// <param name="device">TELVONEX device onboarded or added</param>
        /// <returns> return true if model starts with TELVONEX D2</returns>
        public bool IsMatch(Device device)
        {
            // The match is case-sensitive and throws if Model is null.
            return device.Model.StartsWith("TELVONEX D2");
        }
    }
}
