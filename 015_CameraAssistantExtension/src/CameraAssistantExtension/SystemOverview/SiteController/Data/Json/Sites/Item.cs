/*
 * One local IP and port of a site. Port is 0 when the key is absent.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites
{
    internal class Item
    {
        [JsonProperty("ip")]
        public string? Ip { get; set; }

        [JsonProperty("port")]
        public int Port { get; set; }
    }
}
