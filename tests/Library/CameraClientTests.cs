/*
 * Runs DeviceDriver against an HttpListener on a free loopback port that acts as a camera. The
 * listener demands basic credentials root:pass and records each authorized request as "METHOD
 * pathAndQuery user:password [body]". It answers /cgi-bin/param.cgi with the status in pathStatus
 * and a fixed parameter line, and every other path with 404. Tests check the recorded requests and
 * which exception type each failure status becomes. pathStatus is a field, so a test can change
 * the answer partway through. Dispose closes the listener, which makes the pending GetContextAsync
 * throw and ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// The camera HTTP client (DeviceDriver) against a camera on 127.0.0.1 that knows one CGI path
    /// and one user (basic authentication).
    /// </summary>
    public class CameraClientTests : IDisposable
    {
        private const string User = "root";
        private const string Password = "pass";

        private readonly HttpListener listener = new HttpListener();
        private readonly int port;
        /// <summary>
        /// Written under a lock in the server loop; tests read it only after awaiting the driver
        /// call.
        /// </summary>
        private readonly List<string> requests = new List<string>();
        /// <summary>
        /// Starts at OK in each test's own instance; a test may set it to make param.cgi fail.
        /// </summary>
        private HttpStatusCode pathStatus = HttpStatusCode.OK;

        public CameraClientTests()
        {
            // HttpListener prefixes need an explicit port, so a free one is found first.
            port = FreePort();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            listener.Close();
        }

        [Fact]
        public async Task GetSendsPathAndQueryWithTheDeviceCredentials()
        {
            var driver = new DeviceDriver(new NetworkDevice("127.0.0.1", User, Password, port, 443, SecurityOptions.None));

            // Path and query are passed separately; the recorded request shows them joined as
            // "/cgi-bin/param.cgi?action=list&group=Brand".
            string answer = await driver.SendGetCommandAsync("cgi-bin/param.cgi", "action=list&group=Brand");

            Assert.Equal("Brand.ProdNbr=T100", answer);
            // Only requests with the right credentials are recorded, so this also proves basic
            // authentication was sent.
            Assert.Contains($"GET /cgi-bin/param.cgi?action=list&group=Brand {User}:{Password}", requests);
        }

        [Fact]
        public async Task PostSendsTheBodyToThePath()
        {
            var driver = new DeviceDriver(new NetworkDevice("127.0.0.1", User, Password, port, 443, SecurityOptions.None));

            await driver.SendPostCommandAsync("cgi-bin/param.cgi", "action=update&Brand.ProdNbr=T101");

            // The POST body is recorded after the credentials.
            Assert.Contains($"POST /cgi-bin/param.cgi {User}:{Password} action=update&Brand.ProdNbr=T101", requests);
        }

        [Fact]
        public async Task ErrorStatusesBecomeTheirExceptions()
        {
            var wrongPassword = new DeviceDriver(new NetworkDevice("127.0.0.1", User, "wrong", port, 443, SecurityOptions.None));
            // A wrong password gets 401, which the driver turns into AuthorizationException.
            await Assert.ThrowsAsync<AuthorizationException>(() => wrongPassword.SendGetCommandAsync("cgi-bin/param.cgi", string.Empty));

            var driver = new DeviceDriver(new NetworkDevice("127.0.0.1", User, Password, port, 443, SecurityOptions.None));
            // Any path other than param.cgi gets 404.
            await Assert.ThrowsAsync<NotFoundException>(() => driver.SendGetCommandAsync("cgi-bin/missing.cgi", string.Empty));

            // From here on param.cgi answers 503 with an empty body.
            pathStatus = HttpStatusCode.ServiceUnavailable;
            var busy = await Assert.ThrowsAsync<DeviceDriverException>(() => driver.SendGetCommandAsync("cgi-bin/param.cgi", string.Empty));
            // The exception message is the status description.
            Assert.Equal("Service Unavailable", busy.Message);
        }

        [Fact]
        public async Task NoCameraAtTheAddressIsADriverError()
        {
            // A fresh free port has nothing listening, so the connection itself fails.
            var driver = new DeviceDriver(new NetworkDevice("127.0.0.1", User, Password, FreePort(), 443, SecurityOptions.None));

            await Assert.ThrowsAsync<DeviceDriverException>(() => driver.SendGetCommandAsync("cgi-bin/param.cgi", string.Empty));
        }

        private async Task ServeAsync()
        {
            // Stops once Close has run; a GetContextAsync already pending throws instead and
            // returns below.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var request = context.Request;
                var response = context.Response;
                string credentials = null;
                string header = request.Headers["Authorization"];
                if (header != null && header.StartsWith("Basic "))
                {
                    // "Basic " is 6 chars long; the rest is the base64 of "user:password".
                    credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
                }

                // A missing header and wrong credentials both get 401 with a challenge, and
                // continue skips recording them.
                if (credentials != $"{User}:{Password}")
                {
                    response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"camera\"");
                    response.Close();
                    continue;
                }

                // The body is read before answering, so a POST body can be recorded.
                string body = new System.IO.StreamReader(request.InputStream).ReadToEnd();
                lock (requests)
                {
                    requests.Add($"{request.HttpMethod} {request.Url.PathAndQuery} {credentials}" + (body.Length > 0 ? " " + body : string.Empty));
                }

                // AbsolutePath excludes the query, so "?action=list..." still matches.
                if (request.Url.AbsolutePath != "/cgi-bin/param.cgi")
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                }
                else
                {
                    response.StatusCode = (int)pathStatus;
                    // Only an OK answer carries the parameter line.
                    byte[] answer = Encoding.UTF8.GetBytes(pathStatus == HttpStatusCode.OK ? "Brand.ProdNbr=T100" : string.Empty);
                    response.OutputStream.Write(answer, 0, answer.Length);
                }

                // Closing the response sends it and frees the context for the next request.
                response.Close();
            }
        }

        private static int FreePort()
        {
            // Binds port 0, reads the chosen port and releases it, so the caller can listen there
            // or connect to an empty port.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int freePort = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return freePort;
        }
    }
}
