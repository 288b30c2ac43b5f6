/*
 * Sends POST, PUT and GET requests to a cloud host with an access token and returns each response
 * body as a string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.SystemOverview.SiteController.Services
{
    internal interface ICloudRequestService
    {
        /// <summary>
        /// Only POST accepts a CancellationToken, and the default token never cancels.
        /// </summary>
        Task<string> SendPostToCloudAsync(string host, string queryString, string accessToken,
          CancellationToken ct = default, string authzToken = "");
        Task<string> SendPutToCloudAsync(string host, string accessToken);

        Task<string> SendGetToCloudAsync(string host, string accessToken, string authzToken = "");

    }

}
