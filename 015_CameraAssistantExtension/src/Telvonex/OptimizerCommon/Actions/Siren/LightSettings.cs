using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Actions.Siren
{
    /// <summary>
    /// The light of a profile.
    /// </summary>
    public class LightSettings
    {
        [JsonProperty("pattern")]
        public string Pattern { get; set; }

        [JsonProperty("intensity")]
        public int Intensity { get; set; }

        [JsonProperty("speed")]
        public int Speed { get; set; }

        [JsonProperty("colors")]
        public List<string> Colors { get; set; }

        [JsonProperty("priority")]
        public int Priority { get; set; }

        /// <summary>
        /// Null when the light runs until it is stopped.
        /// </summary>
        [JsonProperty("duration")]
        public ProfileDuration Duration { get; set; }
    }
}
