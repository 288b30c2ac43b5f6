// Stand-in for the access-control service: the JSON-over-WebSocket protocol on wss://127.0.0.1:<port>/ with a
// client certificate: streaming get and import of collections, command requests, auth token requests, and the
// event, door state and audit batches it pushes (each acknowledged by the client). See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.AccessControlService
{
    public class AccessControlServer : IDisposable
    {
        /// <summary>How many resources go in one batch of a streaming get.</summary>
        private const int BatchSize = 2;

        private readonly AccessControlState state;
        private readonly X509Certificate2 certificate;
        private readonly X509Certificate2 trustedClientCertificate;
        private readonly TcpListener listener;
        private readonly List<Session> sessions = new List<Session>();
        private int nextAckId;

        /// <summary>
        /// Port 0 takes a free port. Without a trusted client certificate any client certificate is
        /// accepted, but one is always required.
        /// </summary>
        public AccessControlServer(AccessControlState state, X509Certificate2 certificate, int port, X509Certificate2 trustedClientCertificate = null)
        {
            this.state = state;
            this.certificate = certificate;
            this.trustedClientCertificate = trustedClientCertificate;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>The port of the REST part, handed out with each auth token.</summary>
        public int RestPort { get; set; }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public string Address => "wss://127.0.0.1:" + Port + "/";

        /// <summary>Raised for each message a client sent: its type and data.</summary>
        public event Action<string, JToken> MessageReceived;

        public int ConnectionCount
        {
            get
            {
                lock (sessions)
                {
                    return sessions.Count(s => s.Connection.IsOpen);
                }
            }
        }

        public void Start()
        {
            listener.Start();
            AcceptLoopAsync();
        }

        /// <summary>Pushes a batch of events to every connected client; returns the batch's ack id.</summary>
        public int PushEvents(IEnumerable<JObject> events)
        {
            int ackId = System.Threading.Interlocked.Increment(ref nextAckId);
            Broadcast("eventBatch", new JObject { ["events"] = new JArray(events), ["ackId"] = ackId });
            return ackId;
        }

        public void PushDoorStates(IEnumerable<JObject> doorStateEvents)
        {
            Broadcast("doorState", new JObject { ["states"] = new JArray(doorStateEvents) });
        }

        public int PushAuditLogs(IEnumerable<JObject> auditLogs)
        {
            int ackId = System.Threading.Interlocked.Increment(ref nextAckId);
            Broadcast("auditBatch", new JObject { ["audit"] = new JArray(auditLogs), ["ackId"] = ackId });
            return ackId;
        }

        public void Dispose()
        {
            listener.Stop();
            lock (sessions)
            {
                foreach (var session in sessions)
                {
                    session.Connection.CloseAsync().Wait(1000);
                    session.Stream.Dispose();
                }
                sessions.Clear();
            }
        }

        private void Broadcast(string type, JObject data)
        {
            List<Session> open;
            lock (sessions)
            {
                open = sessions.Where(s => s.Connection.IsOpen).ToList();
            }
            foreach (var session in open)
            {
                Send(session, type, null, null, data).Wait();
            }
        }

        private async void AcceptLoopAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            Session session = null;
            try
            {
                var ssl = new SslStream(client.GetStream(), false, ValidateClientCertificate);
                await ssl.AuthenticateAsServerAsync(certificate, true, SslProtocols.Tls12, false);
                var headers = await HttpRequest.ReadHeadersAsync(ssl);
                if (headers == null || !headers.TryGetValue("sec-websocket-key", out var key))
                {
                    var bytes = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\n\r\n");
                    await ssl.WriteAsync(bytes, 0, bytes.Length);
                    return;
                }
                session = new Session { Stream = ssl, Connection = new WebSocketConnection(ssl) };
                await session.Connection.AcceptAsync(key);
                lock (sessions)
                {
                    sessions.Add(session);
                }

                string text;
                while ((text = await session.Connection.ReceiveAsync()) != null)
                {
                    await HandleAsync(session, text);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is AuthenticationException || ex is ObjectDisposedException)
            {
                Console.WriteLine("Access-control client connection ended: " + ex.Message);
            }
            finally
            {
                if (session != null)
                {
                    lock (sessions)
                    {
                        sessions.Remove(session);
                    }
                }
                client.Close();
            }
        }

        private bool ValidateClientCertificate(object sender, X509Certificate clientCertificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (clientCertificate == null)
            {
                return false;
            }
            return trustedClientCertificate == null || trustedClientCertificate.RawData.SequenceEqual(clientCertificate.GetRawCertData());
        }

        private async Task HandleAsync(Session session, string text)
        {
            JObject envelope;
            try
            {
                envelope = JObject.Parse(text);
            }
            catch (JsonException)
            {
                await Send(session, "error", null, "invalidJson", new JObject());
                return;
            }
            var type = (string)envelope["type"];
            var context = (string)envelope["context"];
            var data = envelope["data"] as JObject;
            MessageReceived?.Invoke(type, data);

            switch (type)
            {
                case "collection.streamingGet.beginRequest":
                    await StreamCollectionAsync(session, context, (string)data?["collection"]);
                    break;
                case "collection.streamingGet.resourcesAck":
                    session.GetAcks.Enqueue(((string)data?["id"], context));
                    break;
                case "collection.streamingImport.beginRequest":
                    var collection = (string)data?["collection"];
                    bool known = collection != null && state.GetCollection(collection) != null;
                    session.ImportCollection = known ? collection : null;
                    session.ImportedResources.Clear();
                    await Send(session, "collection.streamingImport.beginResponse", context, known ? "success" : "invalidData", new JObject());
                    break;
                case "collection.streamingImport.resources":
                    if (session.ImportCollection == null)
                    {
                        await Send(session, "collection.streamingImport.resourcesAck", context, "invalidData", new JObject());
                        break;
                    }
                    session.ImportedResources.AddRange(data?["resources"] ?? new JArray());
                    await Send(session, "collection.streamingImport.resourcesAck", context, "success", new JObject { ["id"] = data?["ackId"] });
                    break;
                case "collection.streamingImport.endRequest":
                    bool imported = session.ImportCollection != null && state.ReplaceCollection(session.ImportCollection, session.ImportedResources);
                    session.ImportCollection = null;
                    await Send(session, "collection.streamingImport.endResponse", context, imported ? "success" : "invalidData", new JObject());
                    break;
                case "commandRequest":
                    await ExecuteCommandAsync(session, context, (string)data?["commandId"], (string)data?["operationable"]);
                    break;
                case "createAcApiAuthTokenRequest":
                    var validUntil = (DateTime?)data?["validUntil"] ?? DateTime.UtcNow.AddHours(1);
                    var token = state.IssueToken((string)data?["userSid"], (data?["permissions"] ?? new JArray()).Select(p => (string)p), validUntil.ToUniversalTime());
                    await Send(session, "createAcApiAuthTokenResponse", context, "success", new JObject
                    {
                        ["serverPort"] = RestPort,
                        ["serverCertificate"] = Certificates.ToPem(certificate),
                        ["authTokenPassword"] = token,
                        ["validUntil"] = validUntil.ToUniversalTime()
                    });
                    break;
                case "eventBatchAck":
                    lock (state) { state.EventBatchAcks.Add((int)data["ackId"]); }
                    break;
                case "auditBatchAck":
                    lock (state) { state.AuditBatchAcks.Add((int)data["ackId"]); }
                    break;
                case "stateAck":
                    lock (state) { state.StateAcks++; }
                    break;
                default:
                    await Send(session, type + "Response", context, "unknownMsgType", new JObject());
                    break;
            }
        }

        /// <summary>
        /// begin response, then the resources in batches, each waiting for its ack, then the end
        /// message; all with the request's context. The acks arrive on this session's receive
        /// loop, so the stream runs apart from it.
        /// </summary>
        private async Task StreamCollectionAsync(Session session, string context, string collectionPath)
        {
            var items = collectionPath == null ? null : state.GetCollection(collectionPath);
            if (items == null)
            {
                await Send(session, "collection.streamingGet.beginResponse", context, "invalidData", new JObject());
                return;
            }
            await Send(session, "collection.streamingGet.beginResponse", context, "success", new JObject());
            _ = Task.Run(async () =>
            {
                for (int i = 0, ackId = 0; i < items.Count; i += BatchSize, ackId++)
                {
                    await Send(session, "collection.streamingGet.resources", context, "success",
                        new JObject { ["resources"] = new JArray(items.Skip(i).Take(BatchSize)), ["ackId"] = ackId.ToString() });
                    if (!await session.WaitForGetAckAsync(ackId.ToString(), context))
                    {
                        return;
                    }
                }
                await Send(session, "collection.streamingGet.end", context, "success", new JObject());
            });
        }

        private async Task ExecuteCommandAsync(Session session, string context, string commandId, string elementId)
        {
            JObject doorState;
            try
            {
                doorState = state.ExecuteCommand(commandId, elementId);
            }
            catch (ArgumentException)
            {
                await Send(session, "commandResponse", context, "invalidData", new JObject());
                return;
            }
            await Send(session, "commandResponse", context, "success", new JObject());
            _ = Task.Run(() => PushDoorStates(new[] { doorState }));
        }

        private static Task Send(Session session, string type, string context, string code, JObject data)
        {
            var envelope = new JObject { ["type"] = type, ["context"] = context ?? string.Empty, ["code"] = code, ["data"] = data };
            return session.Connection.SendAsync(envelope.ToString(Formatting.None));
        }

        private class Session
        {
            public Stream Stream;
            public WebSocketConnection Connection;
            public string ImportCollection;
            public List<JToken> ImportedResources = new List<JToken>();
            public System.Collections.Concurrent.ConcurrentQueue<(string Id, string Context)> GetAcks = new System.Collections.Concurrent.ConcurrentQueue<(string, string)>();

            /// <summary>Waits up to ten seconds for the ack of a batch.</summary>
            public async Task<bool> WaitForGetAckAsync(string id, string context)
            {
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (DateTime.UtcNow < deadline && Connection.IsOpen)
                {
                    if (GetAcks.Any(a => a.Id == id && a.Context == context))
                    {
                        return true;
                    }
                    await Task.Delay(10);
                }
                return false;
            }
        }
    }
}
