/*
 * One entry of a GraphQL errors array: the message text, the path to the failing field, and an
 * extensions object.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Error
{
    internal class Error
    {
        [JsonProperty("message")]
        public string? Message { get; set; }

        [JsonProperty("path")]
        public List<string>? Path { get; set; }

        [JsonProperty("extensions")]
        public Extensions? Extensions { get; set; }
    }
}
