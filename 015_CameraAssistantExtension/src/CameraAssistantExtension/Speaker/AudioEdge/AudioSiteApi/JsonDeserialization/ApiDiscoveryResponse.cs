/*
 * Maps the JSON reply of an API discovery call onto plain classes for Newtonsoft.Json. The
 * envelope carries the API version, context and method strings. Its data holds a list of entries,
 * each naming one API by id, name and version.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization
{
    public class ApiDiscoveryApiData
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
    }

    public class ApiDiscoveryResponse
    {
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("context")]
        public string Context { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("data")]
        public GetApiListData Data { get; set; }
    }

    public class GetApiListData
    {
        [JsonProperty("apiList")]
        public List<ApiDiscoveryApiData> ApiList { get; set; }
    }
}
