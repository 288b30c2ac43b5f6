using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// One option of a multi-options parameter.
    /// </summary>
    public class MultiOptionValue
    {
        [JsonProperty("niceName", NullValueHandling = NullValueHandling.Ignore)]
        public string NiceName { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
