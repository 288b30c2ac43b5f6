/*
 * Base for services that call the secure-entry HTTP API. Each request first obtains connection
 * info from the provider, which supplies the base address, the access token and the expected
 * server key. It then sends one HTTPS request and returns the response body as text. An
 * authentication exception found two levels down the exception chain triggers one retry with
 * freshly requested connection info. Transport errors, HTTP status errors and server-reported
 * connection errors are rethrown as SecureEntryDeviceManagementException; other exceptions pass
 * through unchanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;

namespace CameraAssistantExtension.SecureEntry.Services.DeviceManagement
{
    [Localizable(false)]
    internal class BaseSecureEntryApiService
    {
        private readonly IConnectionInfoProvider connectionInfoProvider;

        public BaseSecureEntryApiService(IConnectionInfoProvider connectionInfoProvider)
        {
            this.connectionInfoProvider = connectionInfoProvider;
        }

        protected async Task<string> SendSecureRequestAsync(
            string pathAndQuery,
            HttpMethod method,
            CancellationToken ct = default)
        {
            return await SendSecureRequestAsync<object>(pathAndQuery, method, null, null, ct);
        }

        /// <summary>
        /// Derived services pass a body object, which is serialized to JSON, and an etag that is
        /// only sent on PUT.
        /// </summary>
        protected async Task<string> SendSecureRequestAsync<T>(
            string pathAndQuery,
            HttpMethod method,
            T requestData,
            string etag = null,
            CancellationToken ct = default)
        {
            // Both overloads wrap errors: the one without a body comes through here.
            try
            {
                return await SendSecureRequestWithRetryAsync(pathAndQuery, method, requestData, etag, ct);
            }
            catch (Exception ex)
            {
                // For known failure types this throws its own exception. For any other exception
                // it returns, and the original is rethrown with its stack trace intact.
                HandleKnownException(ex);
                throw;
            }
        }

        private async Task<string> SendSecureRequestWithRetryAsync<T>(
            string pathAndQuery,
            HttpMethod method,
            T requestData,
            string etag = null,
            CancellationToken ct = default)
        {
            ConnectionInfo connectionInfo;
            try
            {
                // An empty path fails here. The ArgumentException has no inner exception, so the
                // retry filter skips it and the wrapping overload rethrows it unchanged.
                if (string.IsNullOrEmpty(pathAndQuery))
                {
                    throw new ArgumentException("Endpoint cannot be null or empty", nameof(pathAndQuery));
                }

                connectionInfo = await connectionInfoProvider.GetConnectionInfoAsync(ct);
                return await SendSecureRequestAsync(pathAndQuery, method, requestData, connectionInfo, etag, ct);
            }
            catch (Exception ex) when (ex?.InnerException?.InnerException is System.Security.Authentication.AuthenticationException)
            {
                Log.Debug("Authentication problem detected - requesting new connection info");
                // Only one retry is made. A second failure here is not caught by this method's
                // filter and propagates to the wrapping overload.
                connectionInfo = await connectionInfoProvider.GetConnectionInfoAsync(ct, requestNewToken: true);
                return await SendSecureRequestAsync(pathAndQuery, method, requestData, connectionInfo, etag, ct);
            }
        }

        private async Task<string> SendSecureRequestAsync<T>(
            string pathAndQuery,
            HttpMethod method,
            T requestData,
            ConnectionInfo connectionInfo,
            string etag = null,
            CancellationToken ct = default)
        {
            var requestUri = connectionInfo.Address + pathAndQuery;
            // This is Basic authentication with an empty user name and the access token as
            // password: the encoded text is a colon followed by the token.
            var authenticationString = Convert.ToBase64String(Encoding.ASCII.GetBytes(":" + connectionInfo.AccessToken));
            // The server certificate is accepted when its public key string equals the key in the
            // connection info. The reported policy errors play no part in the decision.
            var httpClientHandler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (HttpRequestMessage httpRequestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2 cert,
                    System.Security.Cryptography.X509Certificates.X509Chain certChain, System.Net.Security.SslPolicyErrors policyErrors) => {
                        // to match public certificate key
                        return cert.GetPublicKeyString() == connectionInfo.PublicCertificateKey;
                    }
            };

            // The certificate check captures this call's connection info, so each request builds
            // and disposes its own handler and client.
            using (var httpClient = new HttpClient(httpClientHandler))
            using (var request = new HttpRequestMessage(method, requestUri)
            {
                Content = (requestData == null) ?
                            null :
                            new StringContent(JsonConvert.SerializeObject(requestData))
            })
            {
                if (method == HttpMethod.Put && !string.IsNullOrEmpty(etag))
                {
                    request.Headers.TryAddWithoutValidation("If-Match", etag);
                }

                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", authenticationString);
                using (var response = await httpClient.SendAsync(request, ct))
                {
                    // A non-success status throws HttpRequestException, which HandleKnownException
                    // turns into SecureEntryDeviceManagementException.
                    response.EnsureSuccessStatusCode();

                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        private void HandleKnownException(Exception ex)
        {
            if (ex is SocketException ||
                ex is HttpRequestException ||
                ex is TimeoutException)
            {
                throw new SecureEntryDeviceManagementException(ex.Message, ex);
            }

            // The exception thrown here carries no inner exception; only the first source error's
            // details go into its message.
            if (ex is SimpleMessageClientException simpleMessageClientException && simpleMessageClientException.SourceErrors.Any())
            {
                var error = simpleMessageClientException.SourceErrors.First().Value;
                throw new SecureEntryDeviceManagementException($"Server reported an error when getting connection information: {error.FullDetails}");
            }
        }
    }
}
