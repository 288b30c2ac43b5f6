// Stand-in for CefSharp (the Chromium browser control): one navigation of the stand-in browser. It
// fetches the page and its frames over HTTP(S) (or from a file), following redirects and asking
// the request handler about each navigation, every authentication challenge and every certificate
// error. A frame's meta refresh is followed after the page has loaded (Refresh). See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CefSharp.WinForms;

namespace CefSharp
{
    internal class PageLoad
    {
        public const string BlankUrl = "about:blank";
        private const int MaxRedirects = 20;
        private const int MaxAuthenticationAttempts = 3;

        /// <summary>
        /// Frames are found only as iframe tags with a quoted src in the fetched HTML, matched by
        /// pattern; Chromium parses the page and also loads frames that scripts create.
        /// </summary>
        private static readonly Regex FramePattern = new Regex("<iframe\\b[^>]*?\\ssrc\\s*=\\s*[\"']([^\"']+)[\"']", RegexOptions.IgnoreCase);
        private static readonly Regex RefreshPattern = new Regex("<meta\\b[^>]*?http-equiv\\s*=\\s*[\"']?refresh[\"']?[^>]*?content\\s*=\\s*[\"']\\s*(\\d+)\\s*;\\s*url\\s*=\\s*([^\"']+)[\"']", RegexOptions.IgnoreCase);
        private static readonly Regex RealmPattern = new Regex("realm\\s*=\\s*\"([^\"]*)\"", RegexOptions.IgnoreCase);

        private readonly ChromiumWebBrowser owner;
        private readonly IBrowser browser;
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private WebRequest request;
        private string requestUrl;
        private CefErrorCode certificateError;

        public PageLoad(ChromiumWebBrowser owner, IBrowser browser, string url)
        {
            this.owner = owner;
            this.browser = browser;
            Url = url;
            MainFrame = new Frame(Complete(url), true);
        }

        public string Url { get; }
        public Frame MainFrame { get; }
        public List<Frame> SubFrames { get; } = new List<Frame>();
        public CefErrorCode ErrorCode { get; private set; }
        public string ErrorText { get; private set; }

        public void Cancel()
        {
            cancellation.Cancel();
            request?.Abort();
        }

        /// <summary>
        /// Fetches the main document, then the frames it holds. Returns false when cancelled.
        /// </summary>
        public bool Run()
        {
            try
            {
                var html = Fetch(MainFrame);

                if (html != null && MainFrame.HttpStatusCode < 400)
                {
                    foreach (Match match in FramePattern.Matches(html))
                    {
                        var frame = new Frame(new Uri(new Uri(MainFrame.Url), WebUtility.HtmlDecode(match.Groups[1].Value)).AbsoluteUri, false);
                        try
                        {
                            // A meta refresh is read only for sub-frames; the main document's meta
                            // refresh is never followed in this stub, whereas Chromium follows it.
                            var refresh = RefreshPattern.Match(Fetch(frame) ?? string.Empty);
                            if (refresh.Success)
                            {
                                frame.RefreshDelay = TimeSpan.FromSeconds(int.Parse(refresh.Groups[1].Value));
                                frame.RefreshUrl = new Uri(new Uri(frame.Url), WebUtility.HtmlDecode(refresh.Groups[2].Value.Trim())).AbsoluteUri;
                            }

                            SubFrames.Add(frame);
                        }
                        catch (LoadFailure)
                        {
                            // A frame that fails to load stays empty; the page itself loaded.
                        }
                    }
                }
            }
            catch (LoadFailure failure)
            {
                ErrorCode = failure.Code;
                ErrorText = failure.Message;
            }
            catch (OperationCanceledException)
            {
            }

            return !cancellation.IsCancellationRequested;
        }

        /// <summary>
        /// Loads a sub-frame's meta refresh target into it. Returns false when that fails.
        /// </summary>
        public bool Refresh(Frame frame)
        {
            try
            {
                frame.Url = frame.RefreshUrl;
                frame.RefreshUrl = null;
                Fetch(frame);
                return true;
            }
            catch (LoadFailure)
            {
                return false;
            }
        }

        /// <summary>
        /// A URL without a scheme is taken as http, as the browser's address bar does.
        /// </summary>
        private static string Complete(string url)
        {
            url = (url ?? string.Empty).Trim();
            return url.Length == 0 || url.StartsWith("about:", StringComparison.OrdinalIgnoreCase) || url.Contains(":/") ? url : "http://" + url;
        }

        /// <summary>
        /// Loads the frame's URL into it and returns the HTML it got, or null for other content.
        /// </summary>
        private string Fetch(Frame frame)
        {
            if (frame.Url.Length == 0 || frame.Url.Equals(BlankUrl, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var url = frame.Url;
            var navigation = true;
            var isRedirect = false;
            var authenticationAttempts = 0;
            NetworkCredential credential = null;

            for (var hop = 0; ; hop++)
            {
                if (hop > MaxRedirects + MaxAuthenticationAttempts)
                {
                    throw new LoadFailure(CefErrorCode.TooManyRedirects, "ERR_TOO_MANY_REDIRECTS");
                }

                if (navigation && owner.RequestHandler != null && owner.RequestHandler.OnBeforeBrowse(owner, browser, frame, new Request(url), false, isRedirect))
                {
                    throw new LoadFailure(CefErrorCode.Aborted, "ERR_ABORTED");
                }

                frame.Url = url;
                if (frame.IsMain)
                {
                    owner.ChangeAddress(url);
                }

                using (var response = Send(url, credential))
                {
                    var http = response as HttpWebResponse;
                    var status = http != null ? (int)http.StatusCode : 200;
                    var location = response.Headers[HttpResponseHeader.Location];
                    var challenge = response.Headers[HttpResponseHeader.WwwAuthenticate];

                    if (status >= 300 && status < 400 && !string.IsNullOrEmpty(location))
                    {
                        url = new Uri(new Uri(url), location).AbsoluteUri;
                        navigation = isRedirect = true;
                        credential = null;
                        continue;
                    }

                    // Only a 401 challenge reaches the handler; a proxy's 407 is returned as the
                    // page. CefSharp asks GetAuthCredentials for proxy challenges as well, with
                    // isProxy set to true.
                    if (status == 401 && !string.IsNullOrEmpty(challenge) && authenticationAttempts++ < MaxAuthenticationAttempts)
                    {
                        credential = AskForCredentials(url, challenge);
                        if (credential != null)
                        {
                            navigation = false;
                            continue;
                        }
                    }

                    var body = ReadBody(response);
                    var isHtml = (response.ContentType ?? string.Empty).IndexOf("html", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        (string.IsNullOrEmpty(response.ContentType) && body.TrimStart().StartsWith("<"));

                    frame.HttpStatusCode = status;
                    // The frame text comes from stripping tags with patterns, not from a rendered
                    // page, so text that scripts build or that styles hide differs from what
                    // Chromium returns for the frame.
                    frame.Text = isHtml ? ToText(body) : body;
                    return isHtml ? body : null;
                }
            }
        }

        private WebResponse Send(string url, NetworkCredential credential)
        {
            cancellation.Token.ThrowIfCancellationRequested();

            try
            {
                request = WebRequest.Create(url);
            }
            catch (NotSupportedException e)
            {
                throw new LoadFailure(CefErrorCode.UnknownUrlScheme, e.Message);
            }
            catch (UriFormatException e)
            {
                throw new LoadFailure(CefErrorCode.InvalidUrl, e.Message);
            }

            requestUrl = url;
            certificateError = CefErrorCode.None;

            if (request is HttpWebRequest http)
            {
                http.AllowAutoRedirect = false;
                http.UserAgent = "Mozilla/5.0 (CefSharp stand-in)";
                http.CookieContainer = CookieManager.Global.Container;
                http.ServerCertificateValidationCallback = ValidateCertificate;
                http.Credentials = credential;
                CookieManager.Global.AddSite(http.RequestUri);
            }

            try
            {
                return request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                return e.Response;
            }
            catch (WebException e)
            {
                cancellation.Token.ThrowIfCancellationRequested();
                throw new LoadFailure(ToErrorCode(e.Status), e.Message);
            }
        }

        /// <summary>
        /// Asks the request handler for credentials and waits for its answer; null when it gives none.
        /// </summary>
        private NetworkCredential AskForCredentials(string url, string challenge)
        {
            var handler = owner.RequestHandler;
            if (handler == null)
            {
                return null;
            }

            var uri = new Uri(url);
            var scheme = challenge.Split(' ')[0];
            var realm = RealmPattern.Match(challenge).Groups[1].Value;
            var callback = new AuthCallback();

            if (!handler.GetAuthCredentials(owner, browser, uri.GetLeftPart(UriPartial.Authority), false, uri.Host, uri.Port, realm, scheme, callback))
            {
                return null;
            }

            return callback.Wait(cancellation.Token);
        }

        /// <summary>
        /// A certificate with errors is accepted only when the request handler allows it.
        /// </summary>
        private bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }

            var status = CertStatus.None;
            if (errors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
            {
                status |= CertStatus.CommonNameInvalid;
            }

            if (errors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors))
            {
                foreach (var chainStatus in chain?.ChainStatus ?? new X509ChainStatus[0])
                {
                    status |= chainStatus.Status == X509ChainStatusFlags.NotTimeValid ? CertStatus.DateInvalid :
                        chainStatus.Status == X509ChainStatusFlags.Revoked ? CertStatus.Revoked :
                        chainStatus.Status == X509ChainStatusFlags.NoError ? CertStatus.None : CertStatus.AuthorityInvalid;
                }

                if ((status & ~CertStatus.CommonNameInvalid) == CertStatus.None)
                {
                    status |= CertStatus.AuthorityInvalid;
                }
            }

            if (errors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable))
            {
                status |= CertStatus.AuthorityInvalid;
            }

            certificateError = status.HasFlag(CertStatus.CommonNameInvalid) ? CefErrorCode.CertCommonNameInvalid :
                status.HasFlag(CertStatus.DateInvalid) ? CefErrorCode.CertDateInvalid : CefErrorCode.CertAuthorityInvalid;

            var handler = owner.RequestHandler;
            var callback = new RequestCallback();
            if (certificate == null || handler == null ||
                !handler.OnCertificateError(owner, browser, certificateError, requestUrl, new SslInfo(status, new X509Certificate2(certificate)), callback))
            {
                return false;
            }

            var allowed = callback.Wait(cancellation.Token) is bool answer && answer;
            if (allowed)
            {
                certificateError = CefErrorCode.None;
            }

            return allowed;
        }

        private CefErrorCode ToErrorCode(WebExceptionStatus status)
        {
            switch (status)
            {
                case WebExceptionStatus.Timeout:
                    return CefErrorCode.ConnectionTimedOut;
                case WebExceptionStatus.ConnectFailure:
                    return CefErrorCode.ConnectionRefused;
                case WebExceptionStatus.NameResolutionFailure:
                    return CefErrorCode.NameNotResolved;
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                    return certificateError != CefErrorCode.None ? certificateError : CefErrorCode.ConnectionReset;
                case WebExceptionStatus.TrustFailure:
                case WebExceptionStatus.SecureChannelFailure:
                    return certificateError != CefErrorCode.None ? certificateError : CefErrorCode.CertAuthorityInvalid;
                case WebExceptionStatus.RequestCanceled:
                    return CefErrorCode.Aborted;
                case WebExceptionStatus.ServerProtocolViolation:
                    return CefErrorCode.InvalidResponse;
                default:
                    return certificateError != CefErrorCode.None ? certificateError : CefErrorCode.Failed;
            }
        }

        private static string ReadBody(WebResponse response)
        {
            var charset = Regex.Match(response.ContentType ?? string.Empty, "charset=\"?([^;\"\\s]+)", RegexOptions.IgnoreCase).Groups[1].Value;
            Encoding encoding;
            try
            {
                encoding = charset.Length > 0 ? Encoding.GetEncoding(charset) : Encoding.UTF8;
            }
            catch (ArgumentException)
            {
                encoding = Encoding.UTF8;
            }

            using (var reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The text a reader sees in the page's body: no head, scripts, styles or tags, entities
        /// decoded, one line per block.
        /// </summary>
        private static string ToText(string html)
        {
            var text = Regex.Replace(html, "<(head|script|style)\\b[^>]*>.*?</\\1\\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, "<br\\s*/?>|</(p|div|h[1-6]|li|tr|table|pre|title)\\s*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
            return string.Join("\n", text.Split('\n').Select(line => Regex.Replace(line, "\\s+", " ").Trim()).Where(line => line.Length > 0));
        }

        private class LoadFailure : Exception
        {
            public LoadFailure(CefErrorCode code, string message)
                : base(message)
            {
                Code = code;
            }

            public CefErrorCode Code { get; }
        }
    }
}
