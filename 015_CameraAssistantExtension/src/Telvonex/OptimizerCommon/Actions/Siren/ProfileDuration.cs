using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Actions.Siren
{
    /// <summary>
    /// How long a part of a profile runs, e.g. 10 "seconds" or 3 "repetitions".
    /// </summary>
    public class ProfileDuration
    {
        [JsonProperty("value")]
        public int Value { get; set; }

        [JsonProperty("unit")]
        public string Unit { get; set; }
    }
}
