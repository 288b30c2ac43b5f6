/*
 * Holds an access token and a refresh token as plain strings, named in snake case.
 */
namespace CameraAssistantExtension.SiteController.Private
{
    class Token
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
    }
}
