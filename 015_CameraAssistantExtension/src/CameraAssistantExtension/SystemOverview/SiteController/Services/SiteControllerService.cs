namespace CameraAssistantExtension.SystemOverview.SiteController.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using CameraAssistantExtension.SystemOverview.SiteController.Data;

    /// <inheritdoc cref="ISiteControllerService" />
    [Localizable(false)]
    internal class SiteControllerService : ISiteControllerService
    {
        private const string AuthString = "Bearer";
        private const string ApplicationJson = "application/json";
        private List<string> trustedUriList = new List<string>();

        /// <summary>
        /// Sends a POST RestApi request to the site device in cloud.
        /// </summary>
        /// <param name="recServerScData">Recording server specialized data identifying the reporting site device in cloud</param>
        /// <param name="queryString">The query string that contains the request</param>
        /// <param name="accessToken">Access token to use for the query</param>
        /// <param name="authzToken">Expression to user for the query</param>
        /// <returns>A string with the responds if any</returns>
        public async Task<string> SendPostRequestAsync(RecServerScData recServerScData, string queryString, string accessToken, string authzToken = "")
        {
            using (var httpClient = this.CreateHttpClient())
            {
                var content = new StringContent(queryString, Encoding.UTF8, ApplicationJson);
                string uri = string.Format("https://{0}:{1}/query", recServerScData.HostName, recServerScData.GraphQLPort);
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthString, accessToken);

                if (!string.IsNullOrEmpty(authzToken))
                {
                    httpClient.DefaultRequestHeaders.Add("x-telvonex-user-permission", authzToken);
                }

                this.trustedUriList.Add(uri);
                var response = await httpClient.PostAsync(uri, content);

                if (!response.IsSuccessStatusCode)
                {
                    throw new System.Web.HttpException((int)response.StatusCode, response.ReasonPhrase);
                }

                var answer = await response.Content.ReadAsStringAsync();

                return answer;
            }
        }

        /// <summary>
        /// Request CSR (Certificate Signing Request) from Site Controller.
        /// </summary>
        /// <param name="uri">The address to request CSR</param>
        /// <returns> A CSR string</returns>
        public async Task<string> RequestCSRFromSiteControllerAsync(string uri)
        {
            using (var httpClient = this.CreateHttpClient())
            {
                this.trustedUriList.Add(uri);
                httpClient.DefaultRequestHeaders.Authorization = this.GetAuthenticationHeader();
                var response = await httpClient.GetStringAsync(uri);
                return response;
            }
        }

        /// <summary>
        /// Sends a provision request to the site controller.
        /// </summary>
        /// <param name="uri">The address to provision the site controller</param>
        /// <param name="request">The provisioning request</param>
        /// <returns>An answer string</returns>
        public async Task<string> ProvisionAsync(string uri, string request)
        {
            using (var httpClient = this.CreateHttpClient())
            {
                this.trustedUriList.Add(uri);
                httpClient.DefaultRequestHeaders.Authorization = this.GetAuthenticationHeader();
                var content = new StringContent(request, Encoding.UTF8, ApplicationJson);
                var response = await httpClient.PostAsync(uri, content);
                var answer = await response.Content.ReadAsStringAsync();
                return answer;
            }
        }

        /// <summary>
        /// Send Rest API GET request.
        /// </summary>
        /// <param name="uri">The address to send the request</param>
        /// <param name="ct">Optional <see cref="CancellationToken" /></param>
        /// <returns>A HttpResponse if successful</returns>
        public async Task<string> SendGetRequestAsync(string uri, CancellationToken ct = default)
        {
            string answer = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Timeout = 5000;
            HttpWebResponse response;
            using (ct.Register(() => request.Abort(), useSynchronizationContext: false))
            {
                response = (HttpWebResponse)await request.GetResponseAsync();
                ct.ThrowIfCancellationRequested();
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                Stream receiveStream = response.GetResponseStream();

                if (receiveStream != null)
                {
                    Encoding encode = Encoding.GetEncoding("utf-8");

                    // Pipe the stream to a higher level stream reader with the required encoding format.
                    StreamReader readStream = new StreamReader(receiveStream, encode);
                    answer = await readStream.ReadToEndAsync();
                }
            }

            response.Close();

            return answer;
        }

        private HttpClient CreateHttpClient()
        {
            var httpClientHandler = new HttpClientHandler
            {
                AllowAutoRedirect = false,
                ServerCertificateCustomValidationCallback = this.ValidateServerCertificate,
            };

            return new HttpClient(httpClientHandler);
        }

        private AuthenticationHeaderValue GetAuthenticationHeader()
        {
            // The site controller's root password is a setting (TELVONEX_SITE_CONTROLLER_PASSWORD); by default the built-in one.
            string credentials = "root:" + (Environment.GetEnvironmentVariable("TELVONEX_SITE_CONTROLLER_PASSWORD") ?? "PASSWORD_PLACEHOLDER");
            var authenticationString = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(credentials)));
            return authenticationString;
        }

        /// <summary>
        /// Accept Server certificate only if URI is trusted
        /// The URL must be trusted, either from an earlier Azure CSR or from model apply
        /// Port on other hand is not critical since Site dialog can be open without requesting telvonex-cgi API first
        /// </summary>
        /// <returns>True if the certificate is accepted.</returns>
        private bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable))
            {
                return false;
            }

            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
            {
                if (sender is HttpRequestMessage request)
                {
                    return this.trustedUriList.Contains(request.RequestUri.AbsoluteUri);
                }

                return false;
            }

            if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors))
            {
                if (sender is HttpRequestMessage request)
                {
                    return this.trustedUriList.Contains(request.RequestUri.AbsoluteUri);
                }

                return false;
            }

            return true;
        }
    }
}
