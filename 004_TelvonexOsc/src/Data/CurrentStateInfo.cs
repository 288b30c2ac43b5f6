using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// How to poll a toggle-state parameter's current state, the states it can have, and what the
    /// last poll found.
    /// </summary>
    public class CurrentStateInfo
    {
        /// <summary>
        /// "GET" or "POST".
        /// </summary>
        [JsonProperty("requestType")]
        public string RequestType { get; set; }

        /// <summary>
        /// "JSON" for a POST.
        /// </summary>
        [JsonProperty("requestPayload", NullValueHandling = NullValueHandling.Ignore)]
        public string RequestPayload { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("body", NullValueHandling = NullValueHandling.Ignore)]
        public string Body { get; set; }

        [JsonProperty("states")]
        public List<ParameterState> States { get; set; } = new List<ParameterState>();

        [JsonIgnore]
        public ParameterState LastKnownState { get; set; }

        [JsonIgnore]
        public ParameterState NextState { get; set; }

        [JsonIgnore]
        public LoadingStatus LoadingStatus { get; set; }

        [JsonIgnore]
        public string ErrorInfo { get; set; }
    }
}
