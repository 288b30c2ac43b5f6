/*
 * Extra error details: a code string and an int status that reads 0 when absent.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Error
{
    internal class Extensions
    {
        [JsonProperty("code")]
        public string? Code { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
