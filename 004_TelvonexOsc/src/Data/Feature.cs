using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// One feature of the device: the request that runs it and the parameters that request takes.
    /// </summary>
    public class Feature
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("requestType")]
        public RequestType RequestType { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("requestPayload", NullValueHandling = NullValueHandling.Ignore)]
        public RequestPayload? RequestPayload { get; set; }

        [JsonProperty("requestURL")]
        public string RequestURL { get; set; }

        /// <summary>
        /// Whether the feature expects a response to be shown.
        /// </summary>
        [JsonProperty("response")]
        public bool Response { get; set; }

        [JsonConverter(typeof(ParametersConverter))]
        [JsonProperty("parameters")]
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();

        /// <summary>
        /// The POST body in which each digit 1-9 stands for the parameter at that position.
        /// </summary>
        [JsonProperty("jsonTemplate", NullValueHandling = NullValueHandling.Ignore)]
        public string JsonTemplate { get; set; }
    }
}
