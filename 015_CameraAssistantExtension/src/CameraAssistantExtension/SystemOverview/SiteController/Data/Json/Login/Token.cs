/*
 * Login reply holding the access token, its expiry kept as an unparsed string, and user info that
 * carries the email.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Login
{
    internal class Token
    {
        [JsonProperty("access_token")]
        public string? AccessToken { get; set; }

        [JsonProperty("expires_at")]
        public string? ExpiresAt { get; set; }

        [JsonProperty("userinfo")]
        public UserInfo? UserInfo { get; set; }
    }
}
