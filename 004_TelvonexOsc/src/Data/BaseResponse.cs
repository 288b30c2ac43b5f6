using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// The JSON-RPC envelope every answer of the device shares. Error is set when the call failed.
    /// </summary>
    public class BaseResponse
    {
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("context")]
        public string Context { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("error")]
        public Error Error { get; set; }
    }
}
