/*
 * Holds the API versions a device reports, parsed into System.Version values.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace Telvonex.Osc.Data
{
    public class RequestApiVersionsData
    {
        [JsonProperty("apiVersions")]
        public List<System.Version> ApiVersions { get; set; }
    }
}
