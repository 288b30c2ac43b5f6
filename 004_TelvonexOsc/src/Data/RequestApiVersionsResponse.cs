/*
 * Reply to getSupportedVersions, with the version list under data.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestApiVersionsResponse : BaseResponse
    {
        [JsonProperty("data")]
        public RequestApiVersionsData Data { get; set; }
    }
}
