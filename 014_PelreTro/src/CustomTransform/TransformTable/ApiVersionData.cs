/*
 * JSON payload of a getSupportedVersions reply: the API versions the device reports it accepts.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CustomTransform.TransformTable
{
    public class ApiVersionData
    {
        [JsonProperty("apiVersions")]
        public List<Version> ApiVersions { get; set; }
    }
}
