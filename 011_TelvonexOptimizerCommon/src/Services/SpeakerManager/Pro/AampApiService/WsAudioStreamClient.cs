using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Security;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService
{
    /// <summary>
    /// Streams the audio frames of a "WS" audio session to the server over a WebSocket at
    /// wss://{authority}/api/v{version}/audioSessions/{id}/stream, one binary message per frame.
    /// With a pinned public key only that key is accepted, as for the REST calls.
    /// </summary>
    internal class WsAudioStreamClient : IAudioStreamingClient
    {
        /// <summary>
        /// Pinned keys by "host:port". The WebSocket client has no validation callback of its own,
        /// so one process-wide callback checks these and leaves other hosts to the callback that
        /// was set before, or to the standard validation.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> PinnedKeys = new ConcurrentDictionary<string, string>();
        private static readonly object CallbackLock = new object();
        private static RemoteCertificateValidationCallback previousCallback;
        private static bool callbackInstalled;

        private readonly ClientWebSocket webSocket = new ClientWebSocket();
        private readonly Uri streamUri;
        private bool disposed;

        public WsAudioStreamClient(Uri address, string apiVersion, NetworkCredential networkCredential, string publicKey, string audioSessionId)
        {
            streamUri = new Uri($"wss://{address.Authority}/api/v{apiVersion}/audioSessions/{audioSessionId}/stream");
            webSocket.Options.Credentials = networkCredential;

            if (!string.IsNullOrEmpty(publicKey))
            {
                PinnedKeys[address.Authority] = publicKey;
                InstallValidationCallback();
            }
        }

        public async Task StartStreamingAsync(CancellationToken ct = default)
        {
            await webSocket.ConnectAsync(streamUri, ct);
            Log.Debug($"Audio stream connected ({streamUri.AbsolutePath})");
        }

        public async Task SendAudioFrameAsync(byte[] data, CancellationToken ct = default)
        {
            if (webSocket.State != WebSocketState.Open)
            {
                throw new InvalidOperationException($"Audio stream is not open ({webSocket.State}).");
            }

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
                if (webSocket.State == WebSocketState.Open)
                {
                    webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Session ended", CancellationToken.None)
                        .Wait(TimeSpan.FromSeconds(2));
                }
            }
            catch (Exception ex)
            {
                Log.Debug($"Closing audio stream failed: {ex.Message}");
            }

            webSocket.Dispose();
        }

        private static void InstallValidationCallback()
        {
            lock (CallbackLock)
            {
                if (callbackInstalled)
                {
                    return;
                }

                previousCallback = ServicePointManager.ServerCertificateValidationCallback;
                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
                callbackInstalled = true;
            }
        }

        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            string authority = (sender as HttpWebRequest)?.RequestUri.Authority;

            if (authority != null && certificate != null && PinnedKeys.TryGetValue(authority, out string publicKey))
            {
                return certificate.GetPublicKeyString() == publicKey;
            }

            return previousCallback?.Invoke(sender, certificate, chain, errors) ?? errors == SslPolicyErrors.None;
        }
    }
}
