/*
 * Reply to the older features request, wrapping its feature group.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestFeaturesResponse: BaseResponse
    {
        [JsonProperty("data")]
        public RequestFeaturesData Data { get; set; }
    }
}
