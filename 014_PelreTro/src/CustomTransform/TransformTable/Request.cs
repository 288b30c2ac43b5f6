/*
 * Base JSON body posted to the transform-table CGI, naming the API version, calling context and
 * method.
 */
using Newtonsoft.Json;
using System;

namespace CustomTransform.TransformTable
{
    public class Request
    {
        public Request(Version apiVersion, string context, string method)
        {
            // Only major and minor are kept, so Version 1.2.3 is sent as "1.2".
            ApiVersion = apiVersion.ToString(2);
            Context = context;
            Method = method;
        }

        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonProperty("context")]
        public string Context { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }
    }

}
