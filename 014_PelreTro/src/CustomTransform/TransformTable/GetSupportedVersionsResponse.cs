/*
 * Reply to getSupportedVersions, whose data holds the list of supported API versions.
 */
using Newtonsoft.Json;

namespace CustomTransform.TransformTable
{
    public class GetSupportedVersionsResponse : Response
    {
        [JsonProperty("data")]
        public ApiVersionData Data { get; set; }
    }
}
