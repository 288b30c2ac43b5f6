/*
 * Wraps a JSON REST API reached over HTTPS and reports, with each response, details of the server
 * certificate seen during the TLS handshake. Each request method builds a versioned path, calls
 * SendRequestAsync, deserializes the body with Newtonsoft.Json and pairs the data with the
 * captured certificate. The validation callback and SendRequestAsync share capturedCerts: the
 * callback stores certificate details under the Guid placed in the request's properties, and
 * SendRequestAsync takes them out again on success and on failure. Failures are mapped to
 * AampApiException categories by HandleKnownExceptions. Requests go through AampProxyWrapper, and
 * after Dispose every request throws ObjectDisposedException.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using Telvonex.OptimizerCommon.Util.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService
{
    public class AampApiService : IAampApiService, IDisposable
    {
        /// <summary>
        /// Property key under which each request carries its Guid, so the certificate callback can
        /// tell which request a handshake belongs to.
        /// </summary>
        private const string RequestIdKey = "RequestId";

        private readonly HttpClientHandler httpClientHandler;
        private readonly HttpClient httpClient;

        private bool disposed;

        /// <summary>
        /// Written by the validation callback and removed by SendRequestAsync, possibly from
        /// different threads when requests run in parallel, hence the concurrent dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CertificateInfo> capturedCerts = new ConcurrentDictionary<Guid, CertificateInfo>();

        public AampApiService(NetworkCredential networkCredential, string publicKey, Uri address)
        {
            NetworkCredential = networkCredential;
            PublicKey = publicKey;
            Address = address;

            var httpsAddress = new Uri($"{Uri.UriSchemeHttps}://{address.Authority}");

            // Redirects are not followed, so a 3xx reply fails EnsureSuccessStatusCode and is
            // reported as HttpErrorStatus. With PreAuthenticate off, credentials are only sent
            // after the server's Digest or Basic challenge.
            httpClientHandler = new HttpClientHandler
            {
                AllowAutoRedirect = false,
                SslProtocols = SslProtocols.Tls12,
                Proxy = new AampProxyWrapper(),
                Credentials = new CredentialCache
                {
                    { httpsAddress, "Digest", networkCredential },
                    { httpsAddress, "Basic", networkCredential }
                },
                PreAuthenticate = false,
                ServerCertificateCustomValidationCallback = (req, cert, chain, errors) =>
                {
                    // Details are recorded before the accept or reject decision, so a rejected
                    // certificate can still be shown to the caller.
                    var certInfo = new CertificateInfo(cert.Subject, cert.GetPublicKeyString(), GetSha256Fingerprint(cert), errors);

                    req.Properties.TryGetValue(RequestIdKey, out var id);
                    // Only requests sent by SendRequestAsync carry a Guid; a handshake for any
                    // other request is validated but not recorded.
                    if (id is Guid guid)
                    {
                        capturedCerts[guid] = certInfo;
                    }

                    // With no pinned key, the usual chain and name checks decide the outcome.
                    if (string.IsNullOrEmpty(publicKey))
                    {
                        return errors == SslPolicyErrors.None;
                    }
                    else
                    {
                        // With a pinned key, policy errors are ignored entirely. The certificate
                        // is accepted only if its hex public-key string equals PublicKey exactly,
                        // which is an ordinal, case-sensitive comparison.
                        return certInfo.PublicKeyString == publicKey;
                    }
                }
            };

            httpClient = new HttpClient(httpClientHandler);
            // Every request asks for JSON.
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Inserted into most paths as "v1.1/…"; serverInfo is the one path without it.
        /// </summary>
        public static string AudioProApiVersion => "1.1";

        public NetworkCredential NetworkCredential { get; }

        public string PublicKey { get; }

        public Uri Address { get; }

        /// <summary>
        /// The body is expected to be a JSON array; a literal null body would make AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public async Task<AampApiResult<List<TargetDto>>> GetAllTargetsAsync(CancellationToken ct = default)
        {
            var allTargets = new List<TargetDto>();

            var endpoint = $"v{AudioProApiVersion}/targets";

            var (contentString, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Get, null, ct);

            var targets = JsonConvert.DeserializeObject<List<TargetDto>>(contentString);
            allTargets.AddRange(targets);

            return new AampApiResult<List<TargetDto>>
            {
                Data = allTargets,
                CertificateInfo = certificateInfo
            };
        }

        /// <summary>
        /// targetId is inserted into the path as is, without escaping.
        /// </summary>
        public async Task<AampApiResult<TargetDto>> GetTargetByIdAsync(string targetId, CancellationToken ct = default)
        {
            var endpoint = $"v{AudioProApiVersion}/targets/{targetId}";

            var (contentString, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Get, null, ct);

            return new AampApiResult<TargetDto>
            {
                Data = JsonConvert.DeserializeObject<TargetDto>(contentString),
                CertificateInfo = certificateInfo
            };
        }

        public async Task<AampApiResult<List<AudioFileDto>>> GetAllAudioFilesAsync(CancellationToken ct = default)
        {
            var allAudioFiles = new List<AudioFileDto>();

            var endpoint = $"v{AudioProApiVersion}/audioFiles";

            var (contentString, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Get, null, ct);

            var audioFiles = JsonConvert.DeserializeObject<List<AudioFileDto>>(contentString);
            allAudioFiles.AddRange(audioFiles);

            return new AampApiResult<List<AudioFileDto>>
            {
                Data = allAudioFiles,
                CertificateInfo = certificateInfo
            };
        }

        public async Task<AampApiResult<AudioFileDto>> GetAudioFileByIdAsync(string audioFileId, CancellationToken ct = default)
        {
            var endpoint = $"v{AudioProApiVersion}/audioFiles/{audioFileId}";

            var (contentString, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Get, null, ct);

            return new AampApiResult<AudioFileDto>
            {
                Data = JsonConvert.DeserializeObject<AudioFileDto>(contentString),
                CertificateInfo = certificateInfo
            };
        }

        /// <summary>
        /// Resolves to /api/serverInfo with no version segment.
        /// </summary>
        public async Task<AampApiResult<ServerInfoDto>> GetServerInfoAsync(CancellationToken ct = default)
        {
            var endpoint = "serverInfo";

            var (contentString, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Get, null, ct);

            return new AampApiResult<ServerInfoDto>
            {
                Data = JsonConvert.DeserializeObject<ServerInfoDto>(contentString),
                CertificateInfo = certificateInfo
            };
        }

        /// <summary>
        /// The deserialized list is returned directly, so a null body yields null Data.
        /// </summary>
        public async Task<AampApiResult<List<AudioSessionDto>>> GetAllAudioSessionsAsync(CancellationToken ct = default)
        {
            var endpoint = $"v{AudioProApiVersion}/audioSessions";

            var (contentString, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Get, null, ct);

            var audioSession = JsonConvert.DeserializeObject<List<AudioSessionDto>>(contentString);

            return new AampApiResult<List<AudioSessionDto>>
            {
                Data = audioSession,
                CertificateInfo = certificateInfo
            };
        }

        /// <summary>
        /// The DTO is serialized to a compact UTF-8 JSON body, and the created session is read back
        /// from the response.
        /// </summary>
        public async Task<AampApiResult<AudioSessionDto>> CreateAudioSessionAsync(CreateAudioSessionDto audioSession, CancellationToken ct = default)
        {
            var endpoint = $"v{AudioProApiVersion}/audioSessions";

            var (response, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Post, audioSession, ct);

            return new AampApiResult<AudioSessionDto>
            {
                Data = JsonConvert.DeserializeObject<AudioSessionDto>(response),
                CertificateInfo = certificateInfo
            };
        }

        public async Task<AampApiResult<AudioSessionDto>> GetAudioSessionByIdAsync(string audioSessionId, CancellationToken ct = default)
        {
            var endpoint = $"v{AudioProApiVersion}/audioSessions/{audioSessionId}";

            var (contentString, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Get, null, ct);

            return new AampApiResult<AudioSessionDto>
            {
                Data = JsonConvert.DeserializeObject<AudioSessionDto>(contentString),
                CertificateInfo = certificateInfo
            };
        }

        /// <summary>
        /// The response body is discarded; only the certificate details are returned.
        /// </summary>
        public async Task<AampApiResult> DeleteAudioSessionAsync(string audioSessionId, CancellationToken ct = default)
        {
            var endpoint = $"v{AudioProApiVersion}/audioSessions/{audioSessionId}";

            var (_, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Delete, null, ct);

            return new AampApiResult
            {
                CertificateInfo = certificateInfo
            };
        }

        public async Task<AampApiResult> PlayAudioClipAsync(List<string> targetIds, string audioFileId, string priority, string customText, VisualProfileEnabledMode? visualProfileEnabled, long? visualProfileId, CancellationToken ct = default)
        {
            var endpoint = $"v{AudioProApiVersion}/audioSessions/oneshotPlayAudioFiles";

            // The single audioFileId is wrapped in a one-item list for the DTO.
            var args = new OneShotPlayAudioFilesDto(new List<string> { audioFileId }, targetIds, priority, 1, customText,
                visualProfileEnabled, visualProfileId);

            var (_, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Post, args, ct);

            return new AampApiResult
            {
                CertificateInfo = certificateInfo
            };
        }

        public async Task<AampApiResult<List<VisualProfileDto>>> GetAllVisualProfilesAsync(CancellationToken ct = default)
        {
            var endpoint = $"v{AudioProApiVersion}/visualProfiles";

            var (content, certificateInfo) = await SendRequestAsync(endpoint, HttpMethod.Get, null, ct);

            var data = JsonConvert.DeserializeObject<List<VisualProfileDto>>(content);

            return new AampApiResult<List<VisualProfileDto>>
            {
                Data = data,
                CertificateInfo = certificateInfo
            };
        }

        /// <summary>
        /// Only sessions of Type "WS" can be streamed. The client gets the same server, credentials
        /// and pinned key as this service, and any other type throws NotImplementedException.
        /// </summary>
        public IAudioStreamingClient CreateAudioStreamingClient(AudioSessionDto audioSessionDto, CancellationToken ct = default) => audioSessionDto.Type switch {
            "WS" => new WsAudioStreamClient(Address, AudioProApiVersion, NetworkCredential, PublicKey, audioSessionDto.Id),
            _ => throw new NotImplementedException($"Audio streaming not supported for type: {audioSessionDto.Type}"),
        };

        /// <summary>
        /// Central send path: it validates state, builds the absolute URL, attaches the request
        /// Guid, sends, collects certificate details, and either returns the body or throws.
        /// </summary>
        private async Task<(string content, CertificateInfo certificateInfo)> SendRequestAsync(string pathAndQuery, HttpMethod method, object requestData, CancellationToken ct = default)
        {
            if (string.IsNullOrEmpty(pathAndQuery))
            {
                throw new ArgumentException("Endpoint cannot be null or empty", nameof(pathAndQuery));
            }

            if (disposed)
            {
                throw new ObjectDisposedException(nameof(AampApiService));
            }

            var apiPathQuery = $"{Uri.UriSchemeHttps}://{Address.Authority}/api/{pathAndQuery}";

            var request = new HttpRequestMessage(method, apiPathQuery)
            {
                Content = requestData == null ? null : new StringContent(JsonConvert.SerializeObject(requestData, Formatting.None), Encoding.UTF8, "application/json")
            };

            // A fresh Guid per call keeps parallel requests from picking up each other's
            // certificate.
            var reqId = Guid.NewGuid();
            request.Properties.Add(RequestIdKey, reqId);

            HttpResponseMessage response = null;
            // TryRemove sets the out variable to null when no entry exists, for example when no
            // handshake ran for this request, so this empty instance does not survive that case.
            var certificateInfo = new CertificateInfo();
            try
            {
                response = await httpClient.SendAsync(request, ct);
                
                // Taken out before the status check so that the entry is gone even if the check
                // throws.
                capturedCerts.TryRemove(reqId, out certificateInfo);

                response.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                // Removes the entry on the failure path as well, including rejected handshakes and
                // cancellation, so the dictionary does not grow and a rejected certificate reaches
                // HandleKnownExceptions.
                capturedCerts.TryRemove(reqId, out certificateInfo);

                Log.Error($"Request '{apiPathQuery}' failed.");

                // Throws a typed exception for recognized cases; otherwise it returns, and the
                // original exception is rethrown with its stack trace intact.
                HandleKnownExceptions(ex, response, certificateInfo);

                throw;
            }

            // The body is read only after a success status.
            var content = await response.Content.ReadAsStringAsync();

            return (content, certificateInfo);
        }

        /// <summary>
        /// Only socket, timeout and HttpRequestException failures are translated; anything else,
        /// such as cancellation, passes through unchanged. The order of the checks matters: a
        /// certificate failure is reported first and is the only case that carries certificate
        /// details. The status code is 0 where none applies.
        /// </summary>
        private void HandleKnownExceptions(Exception ex, HttpResponseMessage response, CertificateInfo certificateInfo)
        {
            if (ex is SocketException || ex is TimeoutException || ex is HttpRequestException)
            {
                // A failed TLS validation shows up as an HttpRequestException wrapping an
                // AuthenticationException (on .NET Framework with a WebException between them).
                // Only this case carries the captured certificate, so the caller can show the
                // subject and fingerprint and offer to pin the key.
                if (FindInnerException<AuthenticationException>(ex) is AuthenticationException authException)
                {
                    throw new AampApiException(authException.Message, AampApiErrorType.Certificate, default(HttpStatusCode), certificateInfo);
                }

                // An unreachable host surfaces as a SocketException nested somewhere inside the
                // HttpRequestException.
                if (FindInnerException<SocketException>(ex) != null)
                {
                    throw new AampApiException("Could not reach the server", AampApiErrorType.NoConnection, default(HttpStatusCode), null);
                }

                // response is non-null only when SendAsync returned, so this is the
                // EnsureSuccessStatusCode failure carrying the real status.
                if (response != null && response.StatusCode != HttpStatusCode.OK)
                {
                    throw new AampApiException(ex.Message, AampApiErrorType.HttpErrorStatus, response.StatusCode, null);
                }

                // Covers the case where the status is available only through a WebException's
                // response rather than an HttpResponseMessage.
                if (ex?.InnerException is WebException webException && webException.Response is HttpWebResponse webResponse)
                {
                    throw new AampApiException(webException.Message, AampApiErrorType.HttpErrorStatus, webResponse.StatusCode, null);
                }
            }
        }

        /// <summary>
        /// The first exception of type T among the inner exceptions of ex, at whatever depth the
        /// runtime's HTTP stack nests it.
        /// </summary>
        private static T FindInnerException<T>(Exception ex) where T : Exception
        {
            // Starts at ex.InnerException, so ex itself is never matched.
            for (Exception inner = ex?.InnerException; inner != null; inner = inner.InnerException)
            {
                if (inner is T found)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// SHA-256 over the DER certificate bytes, written as uppercase hex pairs joined by colons.
        /// The 32 bytes give 32 pairs and a 95-character string such as "AB:01:…".
        /// </summary>
        private string GetSha256Fingerprint(X509Certificate2 cert)
        {
            var rawCert = cert.GetRawCertData();
            using (var hash = new SHA256CryptoServiceProvider())
            {
                return BitConverter.ToString(hash.ComputeHash(rawCert)).Replace("-", ":");
            }
        }

        /// <summary>
        /// A second call does nothing. After the first call, the disposed flag makes
        /// SendRequestAsync refuse new requests.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed state (managed objects).
                    httpClient.Dispose();
                    httpClientHandler.Dispose();
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Disposal is complete, so any finalization is skipped.
            GC.SuppressFinalize(this);
        }
    }

    [System.ComponentModel.Localizable(false)]
    internal class AampProxyWrapper : IWebProxy
    {
        private static readonly Uri ProxyManUri = new Uri("http://localhost:9090");

        private const string AampProxyManTestHostName = "aamp-proxy-man-test";

        public ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri destination)
        {
            // Host names are compared exactly, so only this literal host name is routed to
            // localhost:9090.
            if (destination.Host == AampProxyManTestHostName)
            {
                Log.Debug($"ProxyMan proxy settings applied ({ProxyManUri})");
                return ProxyManUri;
            }

            // The system proxy is looked up again on every call rather than cached.
            return WebRequest.GetSystemWebProxy().GetProxy(destination);
        }

        public bool IsBypassed(Uri host)
        {
            // Never bypassed for the test host, so the proxy returned by GetProxy is actually
            // used.
            if (host.Host == AampProxyManTestHostName)
            {
                return false;
            }

            return WebRequest.GetSystemWebProxy().IsBypassed(host);
        }
    }
}
