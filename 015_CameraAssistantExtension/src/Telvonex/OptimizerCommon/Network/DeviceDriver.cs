/*
 * Sends HTTP or HTTPS requests to one network device and returns each response body as a string.
 * Each public Send method logs the request, gets the base URI and a fresh credential cache from
 * GetUriBuilder and CreateCredentials, sets path and query, and passes control to
 * DownloadStringAsync. That method runs the request with redirects off, lets
 * ValidateServerCertificate judge TLS certificates by the device's SecurityOptions, and maps
 * WebException failures onto the DeviceDriverException family, using the flag the callback sets.
 * The first driver built while the static service is null turns on unsafe header parsing for the
 * app domain.
 */
namespace Telvonex.OptimizerCommon.Network
{
    using Telvonex.LoggerRegistryConfig;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    [Localizable(isLocalizable: false)]
    public class DeviceDriver : IDeviceDriver
    {
        /// <summary>
        /// Shared by every DeviceDriver. The first constructor that finds it null creates and
        /// starts it, which sets the framework's internal useUnsafeHeaderParsing field through
        /// reflection.
        /// </summary>
        private static UnsafeHeaderService unsafeHeaderService;

        private NetworkDevice networkDevice;
        /// <summary>
        /// Set when ValidateServerCertificate throws and cleared at the start of each callback run,
        /// so that DownloadStringAsync's catch block can tell a callback failure from other
        /// WebException causes. It is shared by all requests made through this driver.
        /// </summary>
        private bool isCertificateValidationException = false;
        /// <summary>
        /// Hosts whose certificate chain has already been written to the log. networkDevice is
        /// assigned only in the constructor, so the set holds at most one host, and the full chain
        /// dump appears only with this driver's first chain error.
        /// </summary>
        private HashSet<string> chainErrorsHosts = new HashSet<string>();

        public DeviceDriver(NetworkDevice networkDevice)
        {
            // Only constructing a driver calls Start; referring to the type alone does not.
            if (unsafeHeaderService == null)
            {
                unsafeHeaderService = new UnsafeHeaderService();
                unsafeHeaderService.Start();
            }

            this.networkDevice = networkDevice;
            // By default logging is on and logged response bodies are cut at 256 characters.
            this.LoggingEnabled = true;
            this.LoggingMaxResponseLength = 256;
        }

        public bool LoggingEnabled { get; set; }

        public int LoggingMaxResponseLength { get; set; }

        /// <summary>
        /// SendCustomCommandAsync is the entry point for the custom-method capability.
        /// </summary>
        public DeviceDriverCapability Capabilities => DeviceDriverCapability.CustomMethod | DeviceDriverCapability.DirectAccess;

        /// <summary>
        /// Issues a request without a body and without a method, so HttpWebRequest's default method
        /// is used. The log line shows path and query as given, before any URI escaping.
        /// </summary>
        public async Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default)
        {
            if (LoggingEnabled)
            {
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Sending GET command: {0}?{1}", path, query));
            }

            UriBuilder uriBuilder = this.GetUriBuilder(out ICredentials credentials);

            uriBuilder.Path = path;
            uriBuilder.Query = query;
            return await DownloadStringAsync(uriBuilder.Uri, credentials, networkDevice.SecurityOptions, ct);
        }

        /// <summary>
        /// Sends postData as a UTF-8 POST body with no query string or content type. postData must
        /// not be null, because it is used both for the log line and for encoding. Newlines become
        /// spaces only in the log.
        /// </summary>
        public async Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default)
        {
            if (LoggingEnabled)
            {
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Sending POST command: {0}: {1}", path, postData.Replace('\n', ' ')));
            }

            UriBuilder uriBuilder = this.GetUriBuilder(out ICredentials credentials);

            uriBuilder.Path = path;
            byte[] postDataBytes = Encoding.UTF8.GetBytes(postData);
            return await DownloadStringAsync(uriBuilder.Uri, credentials, networkDevice.SecurityOptions, ct, postDataBytes);
        }

        /// <summary>
        /// When postData is null, no body is written and no method is set, so the request goes out
        /// with HttpWebRequest's default method rather than POST.
        /// </summary>
        public async Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType = null, CancellationToken ct = default)
        {
            if (LoggingEnabled)
            {
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Sending POST command: {0}: [binary data]", path));
            }

            UriBuilder uriBuilder = this.GetUriBuilder(out ICredentials credentials);

            uriBuilder.Path = path;
            uriBuilder.Query = query;

            return await DownloadStringAsync(uriBuilder.Uri, credentials, networkDevice.SecurityOptions, ct, postData, contentType);
        }

        /// <summary>
        /// The string body is always passed on, so even "" goes out with the given verb and
        /// ContentLength 0. ToUpper affects only the log line. The method string itself reaches
        /// HttpWebRequest unchanged, and with logging on it must not be null.
        /// </summary>
        public async Task<string> SendCustomCommandAsync(string path, string query, string postData, string method, string contentType = null, CancellationToken ct = default)
        {
            if (LoggingEnabled)
            {
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Sending {0} command: {1}: {2}", method.ToUpper(), path, postData.Replace('\n', ' ')));
            }

            UriBuilder uriBuilder = this.GetUriBuilder(out ICredentials credentials);

            uriBuilder.Path = path;
            uriBuilder.Query = query;
            byte[] postDataBytes = Encoding.UTF8.GetBytes(postData);
            return await DownloadStringAsync(uriBuilder.Uri, credentials, networkDevice.SecurityOptions, ct, postDataBytes, contentType, method);
        }

        /// <summary>
        /// ForceHttps selects https with HttpsPort; otherwise http with HttpPort is used. Every
        /// call builds a new credential cache, so no request reuses another's.
        /// </summary>
        private UriBuilder GetUriBuilder(out ICredentials credentials)
        {
            UriBuilder uriBuilder = new UriBuilder();

            // Set host, port and scheme
            uriBuilder.Host = networkDevice.Host;
            if (networkDevice.SecurityOptions.HasFlag(SecurityOptions.ForceHttps))
            {
                uriBuilder.Port = networkDevice.HttpsPort;
                uriBuilder.Scheme = "https://";
            }
            else
            {
                uriBuilder.Port = networkDevice.HttpPort;
                uriBuilder.Scheme = "http://";
            }

            // Create credential cache
            credentials = CreateCredentials(networkDevice.Host, networkDevice.HttpPort, networkDevice.HttpsPort, networkDevice.UserName, networkDevice.Password, networkDevice.SecurityOptions);

            return uriBuilder;
        }

        private ICredentials CreateCredentials(string host, int httpPort, int httpsPort, string userName, string password, SecurityOptions securityOptions)
        {
            CredentialCache credentialCache = new CredentialCache();
            NetworkCredential networkCredential = new NetworkCredential(userName, password);

            UriBuilder uriBuilder = new UriBuilder();
            uriBuilder.Host = host;

            // We always cache https scheme since it can be connected with a http request if allowed.
            uriBuilder.Scheme = "https://";
#pragma warning disable S1848
            uriBuilder.Port = httpsPort;
#pragma warning restore S1848
            credentialCache.Add(uriBuilder.Uri, "BASIC", networkCredential);
            credentialCache.Add(uriBuilder.Uri, "DIGEST", networkCredential);

            // Add http scheme to cache
            if (!securityOptions.HasFlag(SecurityOptions.ForceHttps))
            {
                uriBuilder.Scheme = "http://";
                uriBuilder.Port = httpPort;
                credentialCache.Add(uriBuilder.Uri, "DIGEST", networkCredential);

                if (!securityOptions.HasFlag(SecurityOptions.ForceDigest))
                {
                    credentialCache.Add(uriBuilder.Uri, "BASIC", networkCredential);
                }
            }

            return credentialCache;
        }

        /// <summary>
        /// Performs one request and returns the whole body. A body implies POST unless method
        /// overrides it, and a request without a body uses method only when one is given. Redirect
        /// replies raise RedirectionException, which is not a WebException and so passes through
        /// unchanged. WebExceptions are mapped below.
        /// </summary>
        private async Task<string> DownloadStringAsync(Uri uri, ICredentials credentials, SecurityOptions securityOptions, CancellationToken ct = default, byte[] postData = null, string contentType = null, string method = null)
        {
            string authType = securityOptions.HasFlag(SecurityOptions.ForceDigest) ? "DIGEST" : "BASIC";
            NetworkCredential credential = credentials.GetCredential(uri, authType);

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            // The whole cache is attached rather than a single credential, so the request picks
            // the entry that matches the server's challenge scheme.
            httpWebRequest.Credentials = credentials;
            // Redirects are not followed, so a 3xx reply comes back here and is turned into
            // RedirectionException below.
            httpWebRequest.AllowAutoRedirect = false;
            // Certificates are checked per request by this instance's callback, which reads
            // networkDevice.SecurityOptions.
            httpWebRequest.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);

            if (contentType != null)
            {
                httpWebRequest.ContentType = contentType;
            }

            try
            {
                // Cancelling aborts the request, and the await then fails with a WebException of
                // status RequestCanceled, which the catch turns into OperationCanceledException.
                // Disposing the registration after the response stops a late cancel from aborting
                // a finished request.
                using (ct.Register(() => httpWebRequest.Abort(), useSynchronizationContext: false))
                {
                    if (postData != null)
                    {
                        httpWebRequest.Method = method ?? "POST";
                        // ContentLength has to be set before the request stream is obtained. An
                        // empty body gives 0.
                        httpWebRequest.ContentLength = postData.Length;
                        System.IO.Stream reqStream = await httpWebRequest.GetRequestStreamAsync();
                        reqStream.Write(postData, 0, postData.Length);
                        reqStream.Close();
                    }
                    else if (method != null)
                    {
                        httpWebRequest.Method = method;
                    }

                    using (HttpWebResponse response = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                    {
                        // Matches 301, 302, 303, 307 and 308. 308 is compared as an int.
                        if (response.StatusCode == HttpStatusCode.Found
                            || response.StatusCode == HttpStatusCode.Moved
                            || response.StatusCode == HttpStatusCode.SeeOther
                            || response.StatusCode == HttpStatusCode.TemporaryRedirect
                            || (int)response.StatusCode == 308)
                        {
                            // Redirect detected. Handle failure here
                            throw new RedirectionException("Redirection not allowed.");
                        }

                        // Reads the entire body. Decoding defaults to UTF-8 unless a byte-order
                        // mark indicates another encoding.
                        System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream());
                        string str = reader.ReadToEnd();
                        LogResponse(str);
                        return str;
                    }
                }
            }
            catch (WebException ex)
            {
                // ProtocolError means the server sent an error status, so ex.Response holds that
                // reply. Only 401, 404 and 503 get their own exceptions; other statuses fall
                // through to the generic error at the end.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse webResponse = (HttpWebResponse)ex.Response;
                    if (webResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // With digest forced, a 401 whose challenge lacks Digest is reported as an
                        // authentication-scheme problem. Any other 401 is reported as access
                        // denied.
                        if (securityOptions.HasFlag(SecurityOptions.ForceDigest) && !IsDigestSupported(webResponse))
                        {
                            throw new AuthenticationException("Digest authentication not supported.", ex);
                        }
                        else
                        {
                            throw new AuthorizationException("Access denied.", ex);
                        }
                    }
                    else if (webResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new NotFoundException();
                    }
                    else if (webResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        throw new DeviceDriverException("Service Unavailable", ex);
                    }
                }
                else
                {
                    // Each transport failure status gets its own message. A cancelled request
                    // becomes OperationCanceledException, without the WebException attached.
                    if (ex.Status == WebExceptionStatus.ReceiveFailure)
                    {
                        throw new DeviceDriverException("No response from server.", ex);
                    }
                    else if (ex.Status == WebExceptionStatus.ConnectFailure)
                    {
                        throw new DeviceDriverException("Unable to establish connection.", ex);
                    }
                    else if (ex.Status == WebExceptionStatus.TrustFailure)
                    {
                        throw new DeviceDriverException("Trust failure.", ex);
                    }
                    else if (ex.Status == WebExceptionStatus.RequestCanceled)
                    {
                        throw new OperationCanceledException();
                    }
                    else if (isCertificateValidationException)
                    {
                        throw new AggregateException("Unexpected validation exception", ex);
                    }
                }

                // The final fallback for unmapped protocol statuses and transport statuses: the
                // error is logged and rethrown as DeviceDriverException with the framework's
                // message.
                Log.Error("Unexpected WebException:", ex);
                throw new DeviceDriverException(ex.Message, ex);
            }
        }

        private bool IsDigestSupported(HttpWebResponse webResponse)
        {
            // Get joins repeated headers with commas, so Digest offered next to Basic is still
            // found. The search is case-sensitive. For example, "Digest realm=..." yields true and
            // "Basic realm=..." yields false. A missing or empty header also yields false.
            String h = webResponse.Headers.Get("WWW-Authenticate");
            if (!string.IsNullOrEmpty(h))
            {
                return h.IndexOf("Digest") != -1;
            }

            return false;
        }

        /// <summary>
        /// Example with the default limit of 256: a 1,000-character body is cut to its first 256
        /// characters plus "... [truncated]", and then every run of whitespace, newlines included,
        /// becomes one space. The cut happens before collapsing, so the limit counts raw
        /// characters. Null or empty bodies are logged as &lt;empty&gt;.
        /// </summary>
        private void LogResponse(string response)
        {
            if (LoggingEnabled == false)
            {
                return;
            }

            if (string.IsNullOrEmpty(response))
            {
                response = "<empty>";
            }
            else
            {
                if (response.Length > LoggingMaxResponseLength)
                {
                    response = response.Substring(0, LoggingMaxResponseLength);
                    response += "... [truncated]";
                }

                response = Regex.Replace(response, @"\s+", " ");
            }

            Log.Debug("Response: {0}", response);
        }

        /// <summary>
        /// Checks run in this order. A missing certificate always fails, a name mismatch fails only
        /// with ValidateHostname, and chain errors fail only with ValidateCertificate; anything
        /// else is accepted. With neither flag set, a wrong name or an untrusted chain passes.
        /// Returning false makes DownloadStringAsync see TrustFailure.
        /// </summary>
        private bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Cleared on each run so that a flag from an earlier handshake on this driver does not
            // carry into the next request's error mapping.
            isCertificateValidationException = false;
            try
            {
                if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable))
                {
                    Log.Error("Certificate not available for " + networkDevice.Host + ".");
                    return false;
                }
                else if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
                {
                    // Without ValidateHostname a mismatch alone is not rejected, and checking goes
                    // on to the chain test below.
                    if (networkDevice.SecurityOptions.HasFlag(SecurityOptions.ValidateHostname))
                    {
                        Log.Error("Certificate name mismatch for " + networkDevice.Host);
                        return false;
                    }
                }

                if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors))
                {
                    if (networkDevice.SecurityOptions.HasFlag(SecurityOptions.ValidateCertificate))
                    {
                        string chainHexString = string.Empty;
                        // Only the first chain error for a host adds the chain dump; later errors
                        // log the one-line message only.
                        if (!chainErrorsHosts.Contains(networkDevice.Host))
                        {
                            chainErrorsHosts.Add(networkDevice.Host);
                            chainHexString = "\n" + LogX509Chain(chain);
                        }

                        Log.Error("Certificate chain errors for " + networkDevice.Host + chainHexString);
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                // Marks the failure for DownloadStringAsync, then rethrows with the original
                // stack.
                isCertificateValidationException = true;
                throw;
            }
        }

        /// <summary>
        /// Builds a tab-indented multi-line report: first the chain's overall status entries, then,
        /// for each element from the end certificate upward, its issuer, expiry, the result of a
        /// fresh Verify() call, information text, extension count and its own status entries.
        /// </summary>
        private string LogX509Chain(X509Chain chain)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("\tChain elements synchronized? {0}", chain.ChainElements.IsSynchronized);
            foreach (X509ChainStatus chainStatus in chain.ChainStatus)
            {
                sb.AppendFormat("\n\tChain status: {0} - {1}", chainStatus.Status, chainStatus.StatusInformation.Trim()); // there might be a trailing new-line
            }

            X509ChainElementEnumerator enumerator = chain.ChainElements.GetEnumerator();

            while (enumerator.MoveNext())
            {
                X509ChainElement element = enumerator.Current;
                sb.Append("\n\t\t---------------------");
                sb.AppendFormat("\n\t\tElement issuer name: {0}", element.Certificate.Issuer);
                sb.AppendFormat("\n\t\tElement certificate valid until: {0}", element.Certificate.NotAfter);
                sb.AppendFormat("\n\t\tElement certificate is valid: {0}", element.Certificate.Verify());
                sb.AppendFormat("\n\t\tElement information: {0}", element.Information);
                sb.AppendFormat("\n\t\tNumber of element extensions: {0}", element.Certificate.Extensions.Count);
                foreach (X509ChainStatus status in element.ChainElementStatus)
                {
                    sb.AppendFormat("\n\t\t\t{0} - {1}", status.Status, status.StatusInformation.Trim()); // there might be a trailing new-line
                }
            }

            return sb.ToString();
        }
    }
}
