namespace CameraAssistantExtension.SystemOverview.SiteController.Services
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <inheritdoc cref="ICloudRequestService" />
    [Localizable(false)]
    internal class CloudRequestService : ICloudRequestService
    {
        /// <summary>
        /// The trailing space is part of the scheme, so a token "abc" becomes the header "Bearer
        /// abc".
        /// </summary>
        private const string AuthString = "Bearer ";
        private const string ApiKey = "YOUR_API_KEY";

        /// <summary>
        /// Sends a POST to the cloud asynchronous.
        /// </summary>
        /// <param name="host">The query host.</param>
        /// <param name="queryString">The query string.</param>
        /// <param name="accessToken">The access token.</param>
        /// <param name="ct">Optional <see cref="CancellationToken" /></param>
        /// <param name="authzToken">The authz token.</param>
        /// <returns>The answer.</returns>
        public async Task<string> SendPostToCloudAsync(
            string host,
            string queryString,
            string accessToken,
            CancellationToken ct = default,
            string authzToken = "")
        {
            string answer;

            // Send JSON string query to GraphQL API
            using (var webClient = new WebClient())
            {
                webClient.Encoding = Encoding.UTF8;
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                webClient.Headers[HttpRequestHeader.Authorization] = AuthString + accessToken;

                // The permission header is sent only for a non-empty authz token; the default ""
                // leaves it out.
                if (!string.IsNullOrEmpty(authzToken))
                {
                    webClient.Headers.Add("x-telvonex-user-permission", authzToken);
                }

                webClient.Headers.Add("x-api-key", ApiKey);

                // Cancelling the token cancels the upload in flight, and the awaited task then
                // ends as cancelled. The registration is disposed inside the client's using block,
                // so the callback cannot run on a disposed client.
                using (ct.Register(() => webClient.CancelAsync()))
                {
                    // A non-success status code comes back as a WebException from this await.
                    answer = await webClient.UploadStringTaskAsync(host, "POST", queryString);
                }
            }

            return answer;
        }

        /// <summary>
        /// Sends a put to cloud asynchronous.
        /// </summary>
        /// <param name="host">The query host.</param>
        /// <param name="accessToken">The access token.</param>
        /// <returns>The answer.</returns>
        public async Task<string> SendPutToCloudAsync(string host, string accessToken)
        {
            // PUT takes no cancellation token and never sends the permission header.
            var webClient = new WebClient();
            string answer;
            try
            {
                webClient.Encoding = Encoding.UTF8;
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                webClient.Headers[HttpRequestHeader.Authorization] = AuthString + accessToken;
                webClient.Headers.Add("x-api-key", ApiKey);
                // The PUT carries an empty body.
                answer = await webClient.UploadStringTaskAsync(host, "PUT", string.Empty);
            }
            finally
            {
                webClient?.Dispose();
            }

            return answer;
        }

        /// <summary>
        /// Sends a get to cloud asynchronous.
        /// </summary>
        /// <param name="host">The query host.</param>
        /// <param name="accessToken">The access token.</param>
        /// <param name="authzToken">The authz token.</param>
        /// <returns>The answer.</returns>
        public async Task<string> SendGetToCloudAsync(string host, string accessToken, string authzToken = "")
        {
            var webClient = new WebClient();
            string answer;
            try
            {
                webClient.Encoding = Encoding.UTF8;
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                webClient.Headers[HttpRequestHeader.Authorization] = AuthString + accessToken;
                if (!string.IsNullOrEmpty(authzToken))
                {
                    webClient.Headers.Add("x-telvonex-user-permission", authzToken);
                }

                webClient.Headers.Add("x-api-key", ApiKey);
                // A non-success status code comes back as a WebException from this await.
                answer = await webClient.DownloadStringTaskAsync(host);
            }
            finally
            {
                webClient?.Dispose();
            }

            return answer;
        }
    }
}
