using CameraAssistantExtension.DeviceBrowser;
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.Admin.CameraAssistant
{
    /// <summary>
    /// Picks speaker devices by model name prefix.
    /// </summary>
    internal class SpeakerFilter : IDeviceFilter
    {

        /// <summary>
        /// unique name for filter
        /// </summary>
        public string Name => "Speaker Filter";

        /// <summary>
        /// Checker function if model is Speaker
        /// </summary>
        /// <param name="device">TELVONEX device onboarded or added</param>
        /// <returns>return true if model starts with TELVONEX C</returns>
        public bool IsMatch(Device device)
        {
            // The match is case-sensitive and throws if Model is null; any model starting with
            // this prefix counts.
            return device.Model.StartsWith("TELVONEX C");
        }
    }
}
