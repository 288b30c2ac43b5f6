using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Actions.Siren
{
    /// <summary>
    /// A siren and light profile stored on the device: what the siren and the light do while the
    /// profile runs. Either part may be missing.
    /// </summary>
    public class Profile
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("siren")]
        public SirenSettings Siren { get; set; }

        [JsonProperty("light")]
        public LightSettings Light { get; set; }
    }
}
