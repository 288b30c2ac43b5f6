/*
 * Runs the audio manager client against a hand-made HTTPS server on loopback. The constructor
 * binds a listener on a port the OS picks and starts an accept loop. Each connection is answered
 * on its own task: it does a TLS handshake with a self-signed certificate made once per process by
 * openssl, reads one request, records it as "METHOD path [body]" in a queue, and writes a fixed
 * JSON answer or a 404. Tests pass the certificate's public key string to the client as its pinned
 * key, then assert on what the client returned or threw and on the recorded requests. Dispose
 * stops the listener, which makes the pending accept throw and ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// The audio manager server's REST client against a small HTTPS server on 127.0.0.1 whose
    /// certificate is made for the run (with openssl).
    /// </summary>
    public class AampApiServiceTests : IDisposable
    {
        /// <summary>
        /// Lazy, so openssl runs once per process and every test instance reuses the certificate;
        /// xUnit makes a new class instance for each test.
        /// </summary>
        private static readonly Lazy<X509Certificate2> ServerCertificate = new Lazy<X509Certificate2>(MakeCertificate);

        /// <summary>
        /// Port 0 makes the OS choose a free port, so each test instance gets its own server.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// A concurrent queue, because Answer enqueues from pool threads while the test thread
        /// reads.
        /// </summary>
        private readonly ConcurrentQueue<string> requests = new ConcurrentQueue<string>();
        private readonly int port;

        public AampApiServiceTests()
        {
            listener.Start();
            // The port is only known once Start has bound the socket.
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Not awaited; the loop returns on its own when Dispose stops the listener.
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            listener.Stop();
        }

        /// <summary>
        /// The string form of the server key, which the client compares against the key it sees and
        /// reports back in CertificateInfo.
        /// </summary>
        private string PinnedKey => ServerCertificate.Value.GetPublicKeyString();

        [Fact]
        public async Task TargetsAreReadFromTheVersionedPathOfThePinnedServer()
        {
            using (var service = new AampApiService(new NetworkCredential("user", "pass"), PinnedKey, new Uri($"https://127.0.0.1:{port}")))
            {
                AampApiResult<System.Collections.Generic.List<TargetDto>> result = await service.GetAllTargetsAsync();

                // The GET has no Content-Length, so it is recorded without a body.
                Assert.Contains("GET /api/v1.1/targets", requests);
                // The server answers with two targets: a site whose children list holds "zone-1",
                // and the zone itself.
                TargetDto site = result.Data.Single(t => t.Type == "site");
                Assert.Equal(new[] { "zone-1" }, site.Children);
                Assert.Equal("Lobby", result.Data.Single(t => t.Id == "zone-1").NiceName);
                // CertificateInfo is filled on success too, with the key the server presented.
                Assert.Equal(PinnedKey, result.CertificateInfo.PublicKeyString);
            }
        }

        [Fact]
        public async Task PlayingAClipPostsTheFileAndTargetsOnce()
        {
            using (var service = new AampApiService(new NetworkCredential("user", "pass"), PinnedKey, new Uri($"https://127.0.0.1:{port}")))
            {
                await service.PlayAudioClipAsync(new System.Collections.Generic.List<string> { "zone-1" }, "file-3", "HIGH", "Leave now",
                    VisualProfileEnabledMode.TrueByProfile, 5);

                // Single also proves the clip was posted exactly once.
                string request = requests.Single(r => r.StartsWith("POST /api/v1.1/audioSessions/oneshotPlayAudioFiles"));
                // The record is "POST /api/v1.1/audioSessions/oneshotPlayAudioFiles {...}", so
                // parsing starts at the first brace to get the JSON body.
                JObject body = JObject.Parse(request.Substring(request.IndexOf('{')));
                Assert.Equal(new[] { "file-3" }, body["audioFiles"].Select(t => (string)t));
                Assert.Equal(new[] { "zone-1" }, body["targets"].Select(t => (string)t));
                // No argument in the call is a count, yet the body must ask for one repetition.
                Assert.Equal(1, (int)body["repetitions"]);
                // The enum value is sent as its upper-case, underscore-separated wire name.
                Assert.Equal("TRUE_BY_PROFILE", (string)body["visualProfileEnabled"]);
                // The visual profile id passed as the last argument comes through as a JSON
                // number.
                Assert.Equal(5, (long)body["visualProfileId"]);
            }
        }

        [Fact]
        public async Task AnErrorStatusOfTheServerBecomesAnApiErrorWithThatStatus()
        {
            using (var service = new AampApiService(new NetworkCredential("user", "pass"), PinnedKey, new Uri($"https://127.0.0.1:{port}")))
            {
                // The audio files path is not in the server's switch, so the answer is 404.
                var error = await Assert.ThrowsAsync<AampApiException>(() => service.GetAllAudioFilesAsync());

                Assert.Equal(AampApiErrorType.HttpErrorStatus, error.ErrorType);
                Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            }
        }

        [Fact]
        public async Task AnotherKeyThanThePinnedOneOrNoServerAreConnectionErrors()
        {
            // A key string that differs from the server certificate's, so the pin check fails
            // during the handshake.
            using (var service = new AampApiService(new NetworkCredential("user", "pass"), "30820122300D", new Uri($"https://127.0.0.1:{port}")))
            {
                var error = await Assert.ThrowsAsync<AampApiException>(() => service.GetServerInfoAsync());

                Assert.Equal(AampApiErrorType.Certificate, error.ErrorType);
                // Even on rejection, the exception carries the key the server actually presented.
                Assert.Equal(PinnedKey, error.CertificateInfo.PublicKeyString);
            }

            // Binding and releasing a port yields one with nothing listening, so the connect is
            // refused and reported as NoConnection.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            using (var service = new AampApiService(new NetworkCredential("user", "pass"), PinnedKey, new Uri($"https://127.0.0.1:{closedPort}")))
            {
                var error = await Assert.ThrowsAsync<AampApiException>(() => service.GetServerInfoAsync());

                Assert.Equal(AampApiErrorType.NoConnection, error.ErrorType);
            }
        }

        private async Task ServeAsync()
        {
            // Loops until AcceptTcpClientAsync throws, which happens once Dispose has stopped the
            // listener.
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

                // Each connection is handled on its own task, so a slow or failed handshake does
                // not hold up the next accept.
                _ = Task.Run(() => Answer(client));
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    // No client certificate, TLS 1.2 only, and no revocation check.
                    ssl.AuthenticateAsServer(ServerCertificate.Value, false, SslProtocols.Tls12, false);
                }
                catch (Exception)
                {
                    // A client that rejects the certificate aborts the handshake; the connection
                    // is just dropped.
                    return;
                }

                // ASCII, so each byte is one char and Content-Length can count chars below.
                var reader = new StreamReader(ssl, Encoding.ASCII);
                string requestLine = reader.ReadLine() ?? string.Empty;
                int contentLength = 0;
                string header;
                // Headers end at the blank line; a null from a closed stream ends the loop as
                // well.
                while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                {
                    if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        // 15 is the length of "Content-Length:"; "Content-Length: 87" gives 87.
                        contentLength = int.Parse(header.Substring(15).Trim());
                    }
                }

                var body = new char[contentLength];
                int read = 0;
                // Read can return fewer chars than asked, so the loop continues until the whole
                // body is in.
                while (read < contentLength)
                {
                    read += reader.Read(body, read, contentLength - read);
                }

                string[] parts = requestLine.Split(' ');
                // For example "GET /api/v1.1/targets", or the method, path, a space and the JSON
                // body for a POST.
                requests.Enqueue(parts[0] + " " + parts[1] + (contentLength > 0 ? " " + new string(body) : string.Empty));

                string status = "200 OK";
                string answer = string.Empty;
                // Matches the path alone; any query string would fall through to 404.
                switch (parts[1])
                {
                    case "/api/v1.1/targets":
                        answer = "[{\"id\":\"site-1\",\"niceName\":\"Site\",\"type\":\"site\",\"enabled\":true,\"children\":[\"zone-1\"]}," +
                                 "{\"id\":\"zone-1\",\"niceName\":\"Lobby\",\"type\":\"zone\",\"enabled\":true,\"children\":[]}]";
                        break;
                    // The play endpoint gets 200 with an empty body.
                    case "/api/v1.1/audioSessions/oneshotPlayAudioFiles":
                        break;
                    default:
                        status = "404 Not Found";
                        break;
                }

                // Content-Length equals answer.Length because ASCII is one byte per char;
                // "Connection: close" keeps the client from reusing the socket, since each
                // connection answers one request.
                byte[] response = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: application/json\r\n" +
                                                          $"Content-Length: {answer.Length}\r\nConnection: close\r\n\r\n{answer}");
                ssl.Write(response);
                ssl.Flush();
            }
        }

        private static X509Certificate2 MakeCertificate()
        {
            // A fresh temp folder per process, so runs never read each other's keys.
            string folder = Path.Combine(Path.GetTempPath(), "telvonex-aamp-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            OpenSsl(folder, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=127.0.0.1");
            // Mono reads PKCS#12 files protected the older way only.
            OpenSsl(folder, "pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass:test " +
                            "-certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            // The PFX holds the private key, which AuthenticateAsServer needs.
            return new X509Certificate2(Path.Combine(folder, "cert.pfx"), "test");
        }

        /// <summary>
        /// Runs openssl in the given folder and fails the calling test on a non-zero exit code.
        /// </summary>
        private static void OpenSsl(string folder, string arguments)
        {
            var start = new ProcessStartInfo("openssl", arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                // Reads stderr to the end before waiting, so the child cannot stall on a full
                // error pipe.
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                // Because this runs inside the Lazy factory, a failure surfaces from
                // ServerCertificate.Value in whichever test first needs it.
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
