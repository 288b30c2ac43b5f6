/*
 * Describes a site controller as read from discovery JSON. Text fields stay null when absent,
 * while the int, bool and DateTime fields fall back to 0, false and DateTime.MinValue because they
 * are not nullable.
 */
using Newtonsoft.Json;

using System;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Discovery
{
    internal class SiteControllerData
    {
        [JsonProperty("pt")]
        public string? Pt { get; set; }

        [JsonProperty("id")]
        public string? Id { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("version")]
        public string? Version { get; set; }

        /// <summary>
        /// Port and Discoverport come from separate keys. A value of 0 means the key was absent or
        /// was sent as zero.
        /// </summary>
        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("orgid")]
        public string? Orgid { get; set; }

        [JsonProperty("orgname")]
        public string? Orgname { get; set; }

        [JsonProperty("sctime")]
        public DateTime Sctime { get; set; }

        [JsonProperty("discoverport")]
        public int Discoverport { get; set; }

        [JsonProperty("cloudconnected")]
        public bool Cloudconnected { get; set; }

        [JsonProperty("gqlversion")]
        public string? Gqlversion { get; set; }
    }
}
