/*
 * Declares four asynchronous requests to a site controller, each returning a string: a POST built
 * from recording server data, a CSR fetch, provisioning, and a GET.
 */
using System.Threading;
using System.Threading.Tasks;
using CameraAssistantExtension.SystemOverview.SiteController.Data;

namespace CameraAssistantExtension.SystemOverview.SiteController.Services
{
    /// <summary>
    /// Provides methods to send requests to a site controller.
    /// </summary>
    internal interface ISiteControllerService
    {
        /// <summary>
        /// This request is the only one that takes a data object instead of a uri, along with an
        /// access token and an optional authorization token.
        /// </summary>
        Task<string> SendPostRequestAsync(RecServerScData recServerScData, string queryString, string accessToken, string authzToken = "");

        Task<string> RequestCSRFromSiteControllerAsync(string uri);

        Task<string> ProvisionAsync(string uri, string request);

        /// <summary>
        /// Only the GET request can be cancelled, and the default token never cancels.
        /// </summary>
        Task<string> SendGetRequestAsync(string uri, CancellationToken ct = default);
    }
}
