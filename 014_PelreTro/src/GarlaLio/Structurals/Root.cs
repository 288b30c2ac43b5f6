using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarlaLio.Structurals
{
    /// <summary>
    /// Outermost feature document: request-style apiVersion, context and method strings plus a data
    /// object holding the feature description.
    /// </summary>
    public class Root
    {
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("context")]
        public string Context { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("data")]
        public Data Data { get; set; }
    }
}
