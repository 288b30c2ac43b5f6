using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Actions.Siren
{
    /// <summary>
    /// The sound of a profile.
    /// </summary>
    public class SirenSettings
    {
        [JsonProperty("pattern")]
        public string Pattern { get; set; }

        [JsonProperty("intensity")]
        public int Intensity { get; set; }

        [JsonProperty("priority")]
        public int Priority { get; set; }

        /// <summary>
        /// Null when the siren runs until it is stopped.
        /// </summary>
        [JsonProperty("duration")]
        public ProfileDuration Duration { get; set; }
    }
}
