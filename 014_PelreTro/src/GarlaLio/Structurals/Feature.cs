/*
 * One operation a device offers: display names and info, the HTTP request type, URL and payload,
 * whether a response is expected, raw parameter definitions and a JSON template.
 * FeatureService.GetJsonRequestData replaces each digit 1 to 9 in JsonTemplate with the matching
 * parameter rendered as a JSON member.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Documents;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.UI;

namespace GarlaLio.Structurals
{
    public class Feature
    {
        [JsonProperty("user")]
        public List<string> User { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("info")]
        public string Info { get; set; }

        [JsonProperty("requestType")]
        public string RequestType { get; set; }

        [JsonProperty("requestPayload")]
        public string RequestPayload { get; set; }

        [JsonProperty("requestURL")]
        public string RequestURL { get; set; }

        [JsonProperty("response")]
        public bool Response { get; set; }

        /// <summary>
        /// Kept as an unparsed JToken, so the parameter list is read from it only when needed and
        /// its JSON shape is not fixed here.
        /// </summary>
        [JsonProperty("parameters")]
        public JToken Parameters { get; set; }

        [JsonProperty("jsonTemplate")]
        public string JsonTemplate { get; set; }
    }
}
