/*
 * Streams binary audio frames to the server over a WebSocket opened by hand on a TcpClient and
 * SslStream, which lets the code check the certificate and answer an HTTP authentication challenge
 * itself. StartStreamingAsync must finish before SendAudioFrameAsync, and Dispose closes the
 * socket. Connecting writes the upgrade request, reads the reply head with ReadResponseHead and
 * checks Sec-WebSocket-Accept against AcceptFor. On a first 401 it builds a header with
 * Authorization and repeats the whole connection once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService
{
    /// <summary>
    /// Streams the audio frames of a "WS" audio session to the server over a WebSocket at
    /// wss://{authority}/api/v{version}/audioSessions/{id}/stream, one binary message per frame.
    /// The TLS connection is checked as the REST calls check theirs: with a pinned public key only
    /// that key is accepted, else the standard validation decides. The upgrade answers the
    /// server's Basic or Digest challenge with the credentials.
    /// </summary>
    internal class WsAudioStreamClient : IAudioStreamingClient
    {
        private const int ReceiveBufferSize = 4096;
        private const int SendBufferSize = 16384;

        private readonly Uri streamUri;
        private readonly NetworkCredential networkCredential;
        private readonly string publicKey;
        /// <summary>
        /// Replaced on each connection attempt and kept after success, because the WebSocket reads
        /// and writes through this client's stream.
        /// </summary>
        private TcpClient tcpClient;
        private WebSocket webSocket;
        private bool disposed;

        public WsAudioStreamClient(Uri address, string apiVersion, NetworkCredential networkCredential, string publicKey, string audioSessionId)
        {
            streamUri = new Uri($"wss://{address.Authority}/api/v{apiVersion}/audioSessions/{audioSessionId}/stream");
            this.networkCredential = networkCredential;
            this.publicKey = publicKey;
        }

        public async Task StartStreamingAsync(CancellationToken ct = default)
        {
            string authorization = null;
            // The first upgrade goes without credentials and learns the server's challenge; the
            // second answers it.
            for (int attempt = 0; ; attempt++)
            {
                tcpClient?.Dispose();
                tcpClient = new TcpClient();
                await tcpClient.ConnectAsync(streamUri.Host, streamUri.Port);
                var sslStream = new SslStream(tcpClient.GetStream(), false, ValidateServerCertificate);
                // TLS 1.2 only, with no client certificates and no revocation check; the host name
                // is used for SNI and for name matching, though a pinned key makes name errors
                // irrelevant.
                await sslStream.AuthenticateAsClientAsync(streamUri.Host, null, SslProtocols.Tls12, false);

                // 16 random bytes from a Guid, base64-encoded into the 24-character key the
                // WebSocket handshake requires.
                var key = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                var request = $"GET {streamUri.PathAndQuery} HTTP/1.1\r\nHost: {streamUri.Authority}\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                              $"Sec-WebSocket-Key: {key}\r\nSec-WebSocket-Version: 13\r\n" +
                              (authorization != null ? $"Authorization: {authorization}\r\n" : string.Empty) + "\r\n";
                var bytes = Encoding.ASCII.GetBytes(request);
                await sslStream.WriteAsync(bytes, 0, bytes.Length, ct);
                // Reads the head byte by byte, so no frame data after the blank line is consumed
                // before the WebSocket takes over the stream.
                var (status, headers) = ReadResponseHead(sslStream);

                // Any other status, or an accept value that differs from the SHA-1 hash of the key
                // just sent, counts as a refusal.
                if (status == 101 && headers.TryGetValue("Sec-WebSocket-Accept", out var accept) && accept == AcceptFor(key))
                {
                    // The WebSocket takes over sslStream from here; keep-alive pings go every 30
                    // seconds, and false means client frames get random masking keys.
                    webSocket = WebSocket.CreateClientWebSocket(sslStream, null, ReceiveBufferSize, SendBufferSize, TimeSpan.FromSeconds(30), false,
                        WebSocket.CreateClientBuffer(ReceiveBufferSize, SendBufferSize));
                    Log.Debug($"Audio stream connected ({streamUri.AbsolutePath})");
                    return;
                }

                sslStream.Dispose();
                // Retries once at most: a second 401, no credential or no WWW-Authenticate header
                // ends in the exception below.
                if (status == 401 && attempt == 0 && networkCredential != null && headers.TryGetValue("WWW-Authenticate", out var challenge))
                {
                    authorization = Authorization(challenge);
                    continue;
                }

                throw new WebSocketException($"The server refused the audio stream ({status}).");
            }
        }

        public async Task SendAudioFrameAsync(byte[] data, CancellationToken ct = default)
        {
            if (webSocket == null || webSocket.State != WebSocketState.Open)
            {
                throw new InvalidOperationException($"Audio stream is not open ({webSocket?.State}).");
            }

            // Each call sends the whole array as one complete binary message, so frame boundaries
            // match message boundaries.
            await webSocket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, ct);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;

            try
            {
                if (webSocket?.State == WebSocketState.Open)
                {
                    // Waits at most two seconds for the close handshake; a timeout just returns
                    // and an exception is logged, so the socket is still released below.
                    webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Session ended", CancellationToken.None)
                        .Wait(TimeSpan.FromSeconds(2));
                }
            }
            catch (Exception ex)
            {
                Log.Debug($"Closing audio stream failed: {ex.Message}");
            }

            webSocket?.Dispose();
            tcpClient?.Dispose();
        }

        private bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors)
        {
            // Without a pinned key the platform's chain and name check decides, and any
            // SslPolicyErrors value other than None rejects.
            if (string.IsNullOrEmpty(publicKey))
            {
                return errors == SslPolicyErrors.None;
            }

            // With a pinned key, chain and name errors are ignored and only an exact,
            // case-sensitive match of the public key string is accepted.
            return certificate != null && certificate.GetPublicKeyString() == publicKey;
        }

        /// <summary>
        /// Basic, or Digest (MD5, qop "auth" when the server offers it) for the stream's path.
        /// </summary>
        private string Authorization(string challenge)
        {
            if (challenge.StartsWith("Basic", StringComparison.OrdinalIgnoreCase))
            {
                return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(networkCredential.UserName + ":" + networkCredential.Password));
            }

            // Turns the part after the scheme into name/value pairs, trimming spaces and quotes;
            // e.g. realm="x", nonce="n" gives realm x and nonce n, and pieces without '=' are
            // skipped.
            var fields = challenge.Substring(challenge.IndexOf(' ') + 1).Split(',')
                .Select(f => f.Split(new[] { '=' }, 2)).Where(f => f.Length == 2)
                .ToDictionary(f => f[0].Trim(), f => f[1].Trim().Trim('"'), StringComparer.OrdinalIgnoreCase);
            fields.TryGetValue("realm", out var realm);
            fields.TryGetValue("nonce", out var nonce);
            bool qop = fields.TryGetValue("qop", out var qops) && qops.Split(',').Any(q => q.Trim() == "auth");
            var cnonce = Guid.NewGuid().ToString("N");
            var ha1 = Md5($"{networkCredential.UserName}:{realm}:{networkCredential.Password}");
            var ha2 = Md5($"GET:{streamUri.PathAndQuery}");
            // HA1 hashes user:realm:password and HA2 hashes GET:path; with qop the response is
            // MD5(HA1:nonce:00000001:cnonce:auth:HA2), otherwise MD5(HA1:nonce:HA2). The count
            // stays 00000001 because each header serves one request.
            var response = qop ? Md5($"{ha1}:{nonce}:00000001:{cnonce}:auth:{ha2}") : Md5($"{ha1}:{nonce}:{ha2}");
            return $"Digest username=\"{networkCredential.UserName}\", realm=\"{realm}\", nonce=\"{nonce}\", uri=\"{streamUri.PathAndQuery}\", " +
                   (qop ? $"qop=auth, nc=00000001, cnonce=\"{cnonce}\", " : string.Empty) +
                   $"response=\"{response}\"" + (fields.TryGetValue("opaque", out var opaque) ? $", opaque=\"{opaque}\"" : string.Empty);
        }

        private static (int status, Dictionary<string, string> headers) ReadResponseHead(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new WebSocketException("The server closed the audio stream.");
                }
                head.Append((char)b);
            }

            // Header names match ignoring case, lines without a colon are skipped and a repeated
            // header keeps its last value.
            var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in lines.Skip(1).Where(l => l.Contains(':')))
            {
                headers[line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
            }

            // The status is the second space-separated token of the first line, e.g. 101 from
            // "HTTP/1.1 101 Switching Protocols".
            return (int.Parse(lines[0].Split(' ')[1]), headers);
        }

        private static string AcceptFor(string key)
        {
            using (var sha1 = SHA1.Create())
            {
                // Appends the WebSocket protocol's fixed GUID to the key, then SHA-1 hashes and
                // base64-encodes it, giving the value the server must echo.
                return Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                // Lower-case hex, 32 characters, the form Digest hashes are combined in.
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
    }
}
