// Stand-in for the audio manager server: one HTTPS server per audio manager hardware of the site file, on the
// address (127.0.0.1 and port) and with the credentials (Basic or Digest, as the site's AuthenticationType says)
// the site gives it (or the entry's own "userName"/"password"), with a certificate made for the run (openssl). It answers the REST paths from its state and
// takes the audio of a session over a WebSocket (wss://…/api/v1.1/audioSessions/{id}/stream). See the README.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;

namespace Telvonex.Stubs.AudioManagerServer
{
    public class AudioManagerServer : IDisposable
    {
        public const string Realm = "AudioManager";
        private static readonly Lazy<X509Certificate2> RunCertificate = new Lazy<X509Certificate2>(MakeCertificate);

        private readonly TcpListener listener;
        private readonly HashSet<string> nonces = new HashSet<string>();
        private readonly string userName, password;

        public AudioManagerServer(Item hardware, JObject entry)
        {
            Name = hardware.Name;
            HardwareId = hardware.FQID.ObjectId;
            Address = new Uri(hardware.Properties["Address"]);
            // The server's own account: the entry's "userName"/"password", else the credentials the VMS has for it.
            userName = (string)entry?["userName"] ?? (hardware.Properties.TryGetValue("UserName", out var user) ? user : string.Empty);
            password = (string)entry?["password"] ?? (hardware.Properties.TryGetValue("Password", out var pass) ? pass : string.Empty);
            AuthenticationType = hardware.Properties.TryGetValue("AuthenticationType", out var type) && type == "Basic" ? "Basic" : "Digest";
            State = new AudioManagerState(entry);
            listener = new TcpListener(IPAddress.Loopback, Address.Port);
        }

        public string Name { get; }
        public Guid HardwareId { get; }
        public Uri Address { get; }
        public string AuthenticationType { get; }
        public AudioManagerState State { get; }
        public X509Certificate2 Certificate => RunCertificate.Value;

        /// <summary>The key a driver pins to trust this server.</summary>
        public string PublicKey => Certificate.GetPublicKeyString();

        /// <summary>Starts a server for each hardware of the site with an "audioManager" entry (or only those named).</summary>
        public static List<AudioManagerServer> StartAll(SiteFile site, IEnumerable<string> names)
        {
            var wanted = names?.ToList() ?? new List<string>();
            var servers = site.AllItems
                .Where(i => i.FQID.Kind == Kind.Hardware && i.Properties.ContainsKey("Address") && site.JsonOf(i.FQID.ObjectId)?["audioManager"] != null)
                .Where(i => wanted.Count == 0 || wanted.Any(n => string.Equals(n, i.Name, StringComparison.OrdinalIgnoreCase) || string.Equals(n, i.FQID.ObjectId.ToString(), StringComparison.OrdinalIgnoreCase)))
                .Select(i => new AudioManagerServer(i, (JObject)site.JsonOf(i.FQID.ObjectId)["audioManager"]))
                .ToList();
            servers.ForEach(s => s.Start());
            return servers;
        }

        public void Start()
        {
            listener.Start();
            Task.Run(AcceptAsync);
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private async Task AcceptAsync()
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
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    ssl.AuthenticateAsServer(Certificate, false, SslProtocols.Tls12, false);
                    var requestLine = ReadLine(ssl).Split(' ');
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(ssl)))
                    {
                        int colon = line.IndexOf(':');
                        headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string method = requestLine[0], path = requestLine[1].Split('?')[0];
                    string body = null;
                    if (headers.TryGetValue("Content-Length", out var length) && int.Parse(length) > 0)
                    {
                        if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        {
                            Write(ssl, "HTTP/1.1 100 Continue\r\n\r\n", null);
                        }
                        var bytes = new byte[int.Parse(length)];
                        for (int read = 0; read < bytes.Length;)
                        {
                            int n = ssl.Read(bytes, read, bytes.Length - read);
                            if (n == 0)
                            {
                                return;
                            }
                            read += n;
                        }
                        body = Encoding.UTF8.GetString(bytes);
                    }

                    if (!Authorized(method, headers.TryGetValue("Authorization", out var authorization) ? authorization : null))
                    {
                        Respond(ssl, HttpStatusCode.Unauthorized, null, "WWW-Authenticate: " + Challenge() + "\r\n");
                        return;
                    }
                    if (headers.TryGetValue("Upgrade", out var upgrade) && upgrade.Equals("websocket", StringComparison.OrdinalIgnoreCase))
                    {
                        var session = State.StreamTarget(path);
                        if (session == null)
                        {
                            Respond(ssl, HttpStatusCode.NotFound, null, null);
                            return;
                        }
                        ReceiveAudio(ssl, headers["Sec-WebSocket-Key"], session);
                        return;
                    }
                    var (status, answer) = State.Answer(method, path, body);
                    Respond(ssl, status, answer, null);
                }
                catch (Exception ex) when (ex is IOException || ex is AuthenticationException || ex is SocketException || ex is ObjectDisposedException)
                {
                    // The client went away (or refused the certificate).
                }
            }
        }

        /// <summary>Accepts the WebSocket and takes its binary messages as the session's audio until it is closed.</summary>
        private void ReceiveAudio(Stream stream, string key, AudioSession session)
        {
            string accept;
            using (var sha1 = SHA1.Create())
            {
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
            Write(stream, "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n", null);
            var message = new MemoryStream();
            while (true)
            {
                var head = ReadExactly(stream, 2);
                bool fin = (head[0] & 0x80) != 0;
                int opcode = head[0] & 0x0F;
                long length = head[1] & 0x7F;
                if (length == 126)
                {
                    var b = ReadExactly(stream, 2);
                    length = (b[0] << 8) | b[1];
                }
                else if (length == 127)
                {
                    length = ReadExactly(stream, 8).Aggregate(0L, (l, b) => (l << 8) | b);
                }
                var mask = (head[1] & 0x80) != 0 ? ReadExactly(stream, 4) : null;
                var payload = ReadExactly(stream, (int)length);
                for (int i = 0; mask != null && i < payload.Length; i++)
                {
                    payload[i] ^= mask[i % 4];
                }
                switch (opcode)
                {
                    case 0x8:
                        stream.Write(new byte[] { 0x88, 0x00 }, 0, 2);
                        return;
                    case 0x9:
                        stream.Write(new byte[] { 0x8A, (byte)payload.Length }.Concat(payload).ToArray(), 0, 2 + payload.Length);
                        continue;
                    case 0xA:
                        continue;
                }
                message.Write(payload, 0, payload.Length);
                if (fin)
                {
                    State.Received(session, message.ToArray());
                    message.SetLength(0);
                }
            }
        }

        private string Challenge()
        {
            if (AuthenticationType == "Basic")
            {
                return "Basic realm=\"" + Realm + "\"";
            }
            var nonce = Guid.NewGuid().ToString("N");
            lock (nonces)
            {
                nonces.Add(nonce);
            }
            return "Digest realm=\"" + Realm + "\", nonce=\"" + nonce + "\", algorithm=MD5, qop=\"auth\"";
        }

        private bool Authorized(string method, string header)
        {
            if (string.IsNullOrEmpty(header))
            {
                return false;
            }
            if (AuthenticationType == "Basic")
            {
                return header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)
                       && Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())) == userName + ":" + password;
            }
            if (!header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var fields = header.Substring(7).Split(',').Select(f => f.Split(new[] { '=' }, 2)).Where(f => f.Length == 2)
                .ToDictionary(f => f[0].Trim(), f => f[1].Trim().Trim('"'), StringComparer.OrdinalIgnoreCase);
            string Field(string name) => fields.TryGetValue(name, out var value) ? value : null;
            lock (nonces)
            {
                if (Field("nonce") == null || !nonces.Contains(Field("nonce")))
                {
                    return false;
                }
            }
            if (Field("username") != userName || Field("realm") != Realm)
            {
                return false;
            }
            var ha1 = Md5(userName + ":" + Realm + ":" + password);
            var ha2 = Md5(method + ":" + Field("uri"));
            var expected = Field("qop") == null
                ? Md5(ha1 + ":" + Field("nonce") + ":" + ha2)
                : Md5(ha1 + ":" + Field("nonce") + ":" + Field("nc") + ":" + Field("cnonce") + ":" + Field("qop") + ":" + ha2);
            return string.Equals(expected, Field("response"), StringComparison.OrdinalIgnoreCase);
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        private static void Respond(Stream stream, HttpStatusCode status, string body, string headers)
        {
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            Write(stream, "HTTP/1.1 " + (int)status + " " + status + "\r\n" + headers
                          + (body != null ? "Content-Type: application/json\r\n" : string.Empty)
                          + "Content-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n", bytes);
        }

        private static void Write(Stream stream, string head, byte[] body)
        {
            var bytes = Encoding.ASCII.GetBytes(head);
            stream.Write(bytes, 0, bytes.Length);
            if (body != null)
            {
                stream.Write(body, 0, body.Length);
            }
            stream.Flush();
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            if (b < 0 && line.Length == 0)
            {
                throw new IOException("Connection closed");
            }
            return line.ToString();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var bytes = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(bytes, read, count - read);
                if (n == 0)
                {
                    throw new IOException("Connection closed");
                }
                read += n;
            }
            return bytes;
        }

        /// <summary>A self-signed certificate for 127.0.0.1, made once per run with openssl (PKCS#12 protected the older way, which Mono reads).</summary>
        private static X509Certificate2 MakeCertificate()
        {
            var folder = Path.Combine(Path.GetTempPath(), "telvonex-audiomanager-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            OpenSsl(folder, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=127.0.0.1");
            OpenSsl(folder, "pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass:run -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            var certificate = new X509Certificate2(Path.Combine(folder, "cert.pfx"), "run");
            Directory.Delete(folder, true);
            return certificate;
        }

        private static void OpenSsl(string folder, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("openssl " + arguments.Split(' ')[0] + " failed");
                }
            }
        }
    }
}
