// Stand-in for the vendor's site controllers: a small HTTPS server (TLS with a certificate made for the run) that
// reads one request per connection and hands it to the site controller. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Telvonex.Stubs.CloudServices
{
    public class HttpsRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public Dictionary<string, string> Query { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body { get; set; }

        public string Header(string name) => Headers.TryGetValue(name, out var value) ? value : null;
    }

    public class HttpsServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly Func<HttpsRequest, (HttpStatusCode Status, string ContentType, string Body)> handle;

        public HttpsServer(IPAddress address, int port, X509Certificate2 certificate, Func<HttpsRequest, (HttpStatusCode, string, string)> handle)
        {
            listener = new TcpListener(address, port);
            this.certificate = certificate;
            this.handle = handle;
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
                    ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                    var requestLine = ReadLine(ssl).Split(' ');
                    var request = new HttpsRequest { Method = requestLine[0] };
                    var target = requestLine[1].Split(new[] { '?' }, 2);
                    request.Path = Uri.UnescapeDataString(target[0]);
                    foreach (var pair in target.Length > 1 ? target[1].Split('&') : new string[0])
                    {
                        var parts = pair.Split(new[] { '=' }, 2);
                        request.Query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
                    }
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(ssl)))
                    {
                        // Each header line is split at its first colon, and a header that comes
                        // twice keeps only its last value, where HTTP would join the values.
                        var colon = line.IndexOf(':');
                        request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    // Only Content-Length brings a body in. A request sent with Transfer-Encoding:
                    // chunked, which HTTP/1.1 allows, reaches the handler with a null Body.
                    if (int.TryParse(request.Header("Content-Length"), out var length) && length > 0)
                    {
                        if (string.Equals(request.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
                        {
                            Write(ssl, "HTTP/1.1 100 Continue\r\n\r\n");
                        }
                        var bytes = new byte[length];
                        for (var read = 0; read < length;)
                        {
                            var n = ssl.Read(bytes, read, length - read);
                            if (n == 0)
                            {
                                return;
                            }
                            read += n;
                        }
                        request.Body = Encoding.UTF8.GetString(bytes);
                    }

                    var (status, contentType, body) = handle(request);
                    var content = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    // The reason phrase is the enum name, such as "NotFound" for 404, not the
                    // standard "Not Found".
                    var head = "HTTP/1.1 " + (int)status + " " + status + "\r\nContent-Type: " + (contentType ?? "text/plain") + "; charset=utf-8\r\nContent-Length: " + content.Length
                        + (status == HttpStatusCode.Unauthorized ? "\r\nWWW-Authenticate: Basic realm=\"Site controller\"" : string.Empty) + "\r\nConnection: close\r\n\r\n";
                    Write(ssl, head);
                    ssl.Write(content, 0, content.Length);
                    ssl.Flush();
                }
                catch (Exception ex) when (ex is IOException || ex is AuthenticationException || ex is IndexOutOfRangeException)
                {
                    // The client went away or spoke no TLS/HTTP: nothing to answer.
                }
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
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
            return line.ToString();
        }
    }
}
