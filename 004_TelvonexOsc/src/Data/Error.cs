using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// The error object of a failed JSON-RPC call.
    /// </summary>
    public class Error
    {
        [JsonProperty("code")]
        public ErrorCode Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
