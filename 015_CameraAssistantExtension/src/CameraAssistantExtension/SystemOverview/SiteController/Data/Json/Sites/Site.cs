/*
 * One site as selected by ListSites. Its sites key lets the same class also act as the wrapper
 * around the sites list, and its int fields read 0 when absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites
{
    internal class Site
    {
        [JsonProperty("id")]
        public string? Id { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("comment")]
        public string? Comment { get; set; }

        [JsonProperty("hostname")]
        public string? Hostname { get; set; }

        [JsonProperty("version")]
        public string? Version { get; set; }

        [JsonProperty("devicesPartOfSiteCount")]
        public int DevicesPartOfSiteCount { get; set; }

        [JsonProperty("localIPs")]
        public LocalIPs? LocalIPs { get; set; }

        [JsonProperty("apiPort")]
        public int ApiPort { get; set; }

        /// <summary>
        /// Starts as an empty list, so a reply without a sites key leaves it empty rather than
        /// null.
        /// </summary>
        [JsonProperty("sites")]
        public List<Site> Sites { get; set; } = new List<Site>();
    }
}
