/*
 * Keeps one shared mutual-TLS WebSocket connection and routes its messages. Sends run under a
 * one-slot semaphore that also opens the socket on demand, so the first send after a drop
 * reconnects. Each new connection starts a background receive loop that reads whole messages,
 * completes the RequestAsync call whose context matches, and raises MessageReceived for all
 * others. RequestAsync gives up after ten seconds, and WebSocket failures are mapped to exceptions
 * that tell refused connections and TLS errors apart.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;
using Telvonex.LoggerRegistryConfig;
using Newtonsoft.Json;
using Telvonex.OptimizerCommon;
using Telvonex.EventServer.SecureEntry.Util;
using Telvonex.OptimizerCommon.Util.Data;
using Telvonex.ApplicationTracking;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    [Localizable(false)]
    internal class SecureEntryWsClient : IWsClient, IDisposable
    {
        private const string DefaultSecureEntryAddress = "wss://127.0.0.1:53458/";
        /// <summary>
        /// The settings (environment variables) TELVONEX_SECURE_ENTRY_ADDRESS and
        /// TELVONEX_SECURE_ENTRY_DATA replace the address and the folder of the certificate and
        /// definition files.
        /// </summary>
        private static string SecureEntryAddress => Environment.GetEnvironmentVariable("TELVONEX_SECURE_ENTRY_ADDRESS") ?? DefaultSecureEntryAddress;
        internal static string SecureEntryDataFolder => Environment.GetEnvironmentVariable("TELVONEX_SECURE_ENTRY_DATA") ?? Telvonex.OptimizerCommon.Definitions.EventServerSecureEntryAppData;
        /// <summary>
        /// Receive chunk size; longer messages arrive over several reads that ReceiveMessageAsync
        /// joins, e.g. a 2500-byte message takes at least three reads.
        /// </summary>
        private const int ReceiveBufferSize = 1024;
        /// <summary>
        /// Upper bound on RequestAsync, counted from before the send, so it covers sending and
        /// waiting.
        /// </summary>
        private const int RequestTimeoutSeconds = 10;

        /// <summary>
        /// Server certificate passed with the address to GlobalCertificateValidationExtender on
        /// every connect; its presence alone decides IsConfigured.
        /// </summary>
        private static string SecureEntryPublicCertificatePemFile => Path.Combine(SecureEntryDataFolder, "se.mxp.cert.der.pem");
        private static string OptimizerPublicCertificatePemFile => Path.Combine(SecureEntryDataFolder, "optimizer.mxp.cert.der.pem");
        /// <summary>
        /// Private key as PEM text, combined with the public certificate above to form the client
        /// certificate offered in the TLS handshake.
        /// </summary>
        private static string OptimizerPrivateCertificateKeyPemFile => Path.Combine(SecureEntryDataFolder, "optimizer.mxp.key.rsa.pkcs1.pem");

        /// <summary>
        /// Requests awaiting a reply, keyed by the context id sent with them; the receive loop
        /// removes and completes an entry when a message with that context arrives.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<SecureEntryWsEnvelope>> pendingRequests = new ConcurrentDictionary<string, TaskCompletionSource<SecureEntryWsEnvelope>>();
        /// <summary>
        /// Serializes sends and connection setup so only one caller writes to or replaces the
        /// socket at a time.
        /// </summary>
        private readonly SemaphoreSlim wsSendSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Lets only one receive loop read at a time; a loop started for a new connection waits
        /// until the previous one exits.
        /// </summary>
        private readonly SemaphoreSlim wsReceiveSemaphore = new SemaphoreSlim(1);
        private readonly ISecureEntryEventService eventService;
        private readonly ISecureEntryAuditLogService auditLogService;
        private static object instanceLock = new object();
        private static SecureEntryWsClient? instance;
        private ClientWebSocket? ws;
        private GlobalCertificateValidationExtender? globalCertificateValidationExtender;
        /// <summary>
        /// Connection attempts since the last success, used only to thin out log lines.
        /// </summary>
        private int reconnectionCount;
        private bool disposedValue;

        public event EventHandler<MessageReceivedEventArgs>? MessageReceived;
        public event EventHandler<ConnectionStateChangedEventArgs>? ConnectionStateChanged;
        /// <summary>
        /// Lazily creates the shared client under a lock; after Close, the next access creates a
        /// fresh instance.
        /// </summary>
        public static IWsClient Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new SecureEntryWsClient();

                    return instance;
                }
            }
        }
        /// <summary>
        /// True when the server certificate file exists, without checking that it can be read or
        /// that the server is reachable.
        /// </summary>
        public static bool IsConfigured => File.Exists(SecureEntryPublicCertificatePemFile);
        public bool IsConnected => ws?.State == WebSocketState.Open;
        public ISecureEntryEventService Events => eventService;
        public ISecureEntryAuditLogService AuditLogs => auditLogService;

        private SecureEntryWsClient()
        {
            eventService = new SecureEntryEventService(this);
            auditLogService = new SecureEntryAuditLogService(this);
        }

        /// <summary>
        /// Disposes the shared instance and clears it, so the next Instance access builds a new
        /// client with a new connection.
        /// </summary>
        public static void Close()
        {
            Log.Debug("Web socket client closed");
            lock (instanceLock)
            {
                if (instance != null)
                {
                    instance.Dispose();
                    instance = null;
                }
            }
        }

        public async Task StartAsync(CancellationToken ct = default)
        {
            await wsSendSemaphore.WaitAsync();
            try
            {
                await InitWebSocketAsync(ct);
            }
            catch (WebSocketException ex)
            {
                // Always throws, translating the WebSocketException into one of the typed
                // exceptions.
                HandleWebSocketException(ex, "Failed to initialize web socket connection");
            }
            finally
            {
                wsSendSemaphore.Release();
            }
        }

        public async Task SendMessageAsync<T>(string messageType, T data, string? messageContext = null, string? connectionContext = null, CancellationToken ct = default)
        {
            await wsSendSemaphore.WaitAsync();
            try
            {
                // Opens or reopens the socket if it is not open, so each send doubles as a
                // reconnection attempt.
                await InitWebSocketAsync(ct);

                // A caller holding the context of an earlier socket gets an exception instead of
                // sending on its replacement.
                if (connectionContext != null && connectionContext != GetConnectionContext())
                    throw new SecureEntryWsConnectionContextChangedException();

                // Messages sent without a context get a new GUID, so every outgoing envelope
                // carries one.
                messageContext ??= Guid.NewGuid().ToString();

                var envelope = new SecureEntryWsEnvelope(messageType, messageContext, data);
                var json = JsonConvert.SerializeObject(envelope, Formatting.None);
                var message = new ArraySegment<byte>(Encoding.UTF8.GetBytes(json));
                await ws!.SendAsync(message, WebSocketMessageType.Text, true, ct);
            }
            catch (WebSocketException ex)
            {
                HandleWebSocketException(ex, "Sending message (" + messageType + ") to Secure Entry failed");
            }
            finally
            {
                wsSendSemaphore.Release();
            }
        }

        public async Task<Response> RequestAsync<T>(string requestType, T data, CancellationToken ct = default)
        {
            var context = Guid.NewGuid().ToString();
            var completionSource = new TaskCompletionSource<SecureEntryWsEnvelope>();
            // Registered before sending so a reply that arrives before the send returns still
            // finds its entry.
            if (!pendingRequests.TryAdd(context, completionSource))
                throw new InvalidOperationException("Request context already exists");

            try
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                cts.CancelAfter(TimeSpan.FromSeconds(RequestTimeoutSeconds));
                // Either caller cancellation or the timeout ends the wait by cancelling the
                // completion source.
                using var _ = cts.Token.Register(() => completionSource.TrySetCanceled());

                await SendMessageAsync(requestType, data, context, ct: cts.Token);
                // Faults with SecureEntryWsException when the reply carries an error code, as set
                // by the receive loop.
                var envelope = await completionSource.Task;
                return new Response(envelope.Data, envelope.Code);

            }
            catch (TaskCanceledException) when (!ct.IsCancellationRequested)
            {
                // Only cancellation the caller did not request is reported as a timeout; the
                // caller's own cancellation passes through.
                throw new TimeoutException();
            }
            finally
            {
                // Removes the entry after a timeout or error; after a normal reply the receive
                // loop has already removed it.
                pendingRequests.TryRemove(context, out _);
            }
        }

        #region Private methods

        private async Task InitWebSocketAsync(CancellationToken ct)
        {
            // Any state other than Open, including no socket yet, leads to a new connection,
            // except Connecting, which throws.
            switch (ws?.State)
            {
                case null:
                case WebSocketState.None:
                case WebSocketState.CloseSent:
                case WebSocketState.CloseReceived:
                case WebSocketState.Closed:
                case WebSocketState.Aborted:
                    await CreateNewConnectionAsync(ct);
                    break;
                case WebSocketState.Open:
                    break;
                default:
                    throw new InvalidOperationException($"Unexpected socket state: {ws?.State}");
            }
        }

        private async Task CreateNewConnectionAsync(CancellationToken ct)
        {
            // Logs the first attempt, then every 120th retry during a run of failures: with the
            // count at 0, 1, 121, 241 and so on.
            if (reconnectionCount == 0)
                Log.Debug("Creating new web socket connection...");
            else if (reconnectionCount % 120 == 1)
                Log.Debug($"Web socket reconnection in progress... (attempts: {reconnectionCount})");

            // Raised before connecting, so a failing ConnectAsync leaves it raised; it resets to
            // zero only once the socket opens.
            reconnectionCount++;
            globalCertificateValidationExtender?.Dispose();
            ws?.Dispose();
            ws = null;
            ws = new ClientWebSocket();
            ws.Options.ClientCertificates.Add(LoadClientCertificate());
            // Set up before ConnectAsync, which performs the TLS handshake.
            globalCertificateValidationExtender = new GlobalCertificateValidationExtender(new Uri(SecureEntryAddress), new X509Certificate2(SecureEntryPublicCertificatePemFile));
            await ws.ConnectAsync(new Uri(SecureEntryAddress), ct);
            // Polls every 500 ms until the socket reports Open; the token can cancel the wait.
            while (ws.State < WebSocketState.Open)
            {
                Log.Debug("Waiting for web socket connection to open...");
                await Task.Delay(TimeSpan.FromMilliseconds(500), ct);
            }
            reconnectionCount = 0;
            // Started without awaiting and with no cancellation token; the loop ends when the
            // socket leaves the Open state.
            RunReceiveProcedureAsync(CancellationToken.None).Track(Tracker.Instance, "Receive procedure");
        }

        private X509Certificate LoadClientCertificate()
        {
            var optimizerPublicCert = new X509Certificate2(OptimizerPublicCertificatePemFile);
            var privateKey = File.ReadAllText(OptimizerPrivateCertificateKeyPemFile);

            return CertificateHelper.CreateWithPrivateKeyFromPem(optimizerPublicCert, privateKey);
        }

        private async Task RunReceiveProcedureAsync(CancellationToken ct)
        {
            // Waits for any earlier receive loop to finish, so two loops never read at once.
            await wsReceiveSemaphore.WaitAsync(ct);
            try
            {
                Log.Debug("Listening on web socket connection...");
                // Reports connected once this loop owns the receive side, and disconnected in
                // finally when it ends.
                ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(true));
                // Reads the ws field on each pass, so after the field is replaced the loop goes on
                // with the new socket while it is Open.
                while (ws!.State == WebSocketState.Open)
                {
                    await ReceiveMessageAsync(ct);
                }
            }
            finally
            {
                Log.Debug($"Web socket connection closing/closed. State: {ws?.State}");
                try
                {
                    wsReceiveSemaphore.Release();
                }
                catch (ObjectDisposedException) { } // Ignore if the semaphore has already been disposed.
                ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(false));
            }
        }

        private async Task ReceiveMessageAsync(CancellationToken ct)
        {
            //https://learn.microsoft.com/en-us/dotnet/api/system.net.websockets.clientwebsocket?view=net-7.0
            try
            {
                // Fragments are collected as bytes and decoded once the whole message has arrived.
                var responseMessage = string.Empty;
                using var responseBytes = new MemoryStream();
                var receiveBuffer = new ArraySegment<byte>(new byte[ReceiveBufferSize]);
                WebSocketReceiveResult webSocketResponse;
                do
                {
                    webSocketResponse = await ws!.ReceiveAsync(receiveBuffer, ct);
                    // Copies only the bytes this read returned, e.g. 300 of the 1024-byte buffer.
                    responseBytes.Write(receiveBuffer.Array!, 0, webSocketResponse.Count);
                } while (!webSocketResponse.EndOfMessage);
                responseMessage = Encoding.UTF8.GetString(responseBytes.ToArray());

                // A close frame ends this message; the socket then leaves Open, so the receive
                // loop exits.
                if (webSocketResponse.MessageType == WebSocketMessageType.Close)
                    return;

                var wsMessage = JsonConvert.DeserializeObject<SecureEntryWsEnvelope>(responseMessage);
                // A matching context means the message answers a RequestAsync call; TryRemove
                // ensures it is completed only once.
                if (pendingRequests.TryRemove(wsMessage.Context ?? string.Empty, out var pendingRequest))
                {
                    if (Data.MessageCodes.IsSuccess(wsMessage.Code))
                        pendingRequest.TrySetResult(wsMessage);
                    else
                    {
                        var errorMsg = "The server returned an error for the request. Error code: " + wsMessage.Code;
                        pendingRequest.TrySetException(new SecureEntryWsException(errorMsg));
                    }
                }
                else
                    FireMessageReceived(wsMessage);
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed, so a malformed message does not stop the loop,
                // which goes on while the socket stays Open.
                Log.Error("Error receiving messages. " + (exception.InnerException?.Message ?? exception.Message));
            }
        }

        private void FireMessageReceived(SecureEntryWsEnvelope envelope)
        {
            // Handlers get the connection context so they can pass it to SendMessageAsync and be
            // stopped if a reconnect happened in between.
            var connectionContext = GetConnectionContext();
            try
            {
                MessageReceived?.Invoke(this, new MessageReceivedEventArgs(envelope, connectionContext));
            }
            catch (Exception ex)
            {
                Log.Error("Failed to handle message of type: " + envelope.Type, ex);
            }
        }

        /// <summary>
        /// Identifies the current socket object by its hash code, which differs for a new socket
        /// unless two hash codes happen to match.
        /// </summary>
        private string GetConnectionContext() => ws.GetHashCode().ToString();

        /// <summary>
        /// Never returns normally: refused connections, TLS authentication failures and all other
        /// cases each map to their own exception type.
        /// </summary>
        private void HandleWebSocketException(WebSocketException ex, string errorMessage)
        {
            var socketEx = FindInnerExceptionOfType<SocketException>(ex);
            if (socketEx?.SocketErrorCode == SocketError.ConnectionRefused)
                throw new SecureEntryWsNotAvailableException(errorMessage, ex);

            var authEx = FindInnerExceptionOfType<System.Security.Authentication.AuthenticationException>(ex);
            if (authEx != null)
                throw new SecureEntryWsAuthenticationException($"{errorMessage}. SSL/TLS error: {authEx.Message}", ex);

            throw new SecureEntryWsException(errorMessage, ex);
        }

        /// <summary>
        /// Returns the first exception of type T, starting with ex itself and following
        /// InnerException links; null if none matches.
        /// </summary>
        private T? FindInnerExceptionOfType<T>(Exception? ex) where T : Exception
        {
            if (ex is T tEx)
                return tEx;

            if (ex?.InnerException != null)
                return FindInnerExceptionOfType<T>(ex.InnerException);

            return null;
        }

        #endregion Private methods

        #region IDisposable Support

        /// <summary>
        /// Disposes the services first, then closes an open socket and blocks until the close
        /// completes before releasing the semaphores; repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    eventService.Dispose();
                    auditLogService.Dispose();
                    if (ws != null)
                    {
                        if (ws.State == WebSocketState.Open)
                            ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait();

                        ws.Dispose();
                    }
                    globalCertificateValidationExtender?.Dispose();
                    wsSendSemaphore.Dispose();
                    wsReceiveSemaphore.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support
    }
}
