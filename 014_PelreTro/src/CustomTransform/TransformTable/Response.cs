/*
 * Fields shared by every reply: version, echoed method name, and an error that is set only when
 * the call failed.
 */
using Newtonsoft.Json;
using System;

namespace CustomTransform.TransformTable
{
    public class Response
    {
        [JsonProperty("apiVersion")]
        public Version ApiVersion { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }

        /// <summary>
        /// When this is non-null, TransformTableService throws before reading the reply's data.
        /// </summary>
        [JsonProperty("error")]
        public Error Error { get; set; }
    }
}
