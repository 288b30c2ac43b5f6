using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Represents a state a a feature.
    /// Used for ToggleState-type parameters only. Call <see cref="Telvonex.Osc.Api.ApiService.RequestFeaturesAsync"/> before trying to set.
    /// </summary>
    public class ParameterState
    {
        /// <summary>
        /// The human-readable name of the state
        /// </summary>
        [JsonProperty("niceName", NullValueHandling = NullValueHandling.Ignore)]
        public string NiceName { get; set; }
        /// <summary>
        /// Additional human-readable information of the state
        /// </summary>
        [JsonProperty("info", NullValueHandling = NullValueHandling.Ignore)]
        public string Info { get; set; }
        /// <summary>
        /// The value excepted to be sent to the device.
        /// </summary>
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }
        /// <summary>
        /// The value expected to be received from the device
        /// </summary>
        [JsonProperty("match", NullValueHandling = NullValueHandling.Ignore)]
        public object Match { get; set; }
        /// <summary>
        /// For JSON responses, this specifies the path to a property in the JSON that should have a value as specified in match
        /// </summary>
        [JsonProperty("path", NullValueHandling = NullValueHandling.Ignore)]
        public string Path { get; set; }
    }
}
