/*
 * User info from the login reply, of which only the email is mapped.
 */
using Newtonsoft.Json;
namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Login
{
    internal class UserInfo
    {
        [JsonProperty("email")]
        public string? Email { get; set; }
    }
}
