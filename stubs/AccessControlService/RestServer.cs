// Stand-in for the access-control service: its REST part on https://127.0.0.1:<port> for the setup screens:
// /mxp/devices (list in pages with default and status views, add, update with If-Match, delete) and
// /mxp/doorlicenses/1 (get, update). Basic login with an empty user and an issued token (permission config_rw).
// See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.AccessControlService
{
    public class RestServer : IDisposable
    {
        private const string ConfigPermission = "config_rw";
        private readonly AccessControlState state;
        private readonly X509Certificate2 certificate;
        private readonly TcpListener listener;

        public RestServer(AccessControlState state, X509Certificate2 certificate, int port)
        {
            this.state = state;
            this.certificate = certificate;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            AcceptLoopAsync();
        }

        public void Dispose()
        {
            listener.Stop();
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
                    return;
                }
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var ssl = new SslStream(client.GetStream(), false);
                    await ssl.AuthenticateAsServerAsync(certificate, false, SslProtocols.Tls12, false);
                    Dictionary<string, string> headers;
                    while ((headers = await HttpRequest.ReadHeadersAsync(ssl)) != null)
                    {
                        var body = await HttpRequest.ReadBodyAsync(ssl, headers);
                        var (status, content) = Handle(headers, body);
                        var bytes = Encoding.UTF8.GetBytes(content ?? string.Empty);
                        var head = $"HTTP/1.1 {(int)status} {status}\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\n\r\n";
                        var headBytes = Encoding.ASCII.GetBytes(head);
                        await ssl.WriteAsync(headBytes, 0, headBytes.Length);
                        await ssl.WriteAsync(bytes, 0, bytes.Length);
                        await ssl.FlushAsync();
                    }
                }
                catch (Exception ex) when (ex is System.IO.IOException || ex is AuthenticationException)
                {
                    // The client went away.
                }
            }
        }

        private (HttpStatusCode, string) Handle(Dictionary<string, string> headers, string body)
        {
            if (!state.IsTokenValid(TokenOf(headers), ConfigPermission))
            {
                return (HttpStatusCode.Unauthorized, "{}");
            }
            var method = headers["method"];
            var uri = new Uri("https://127.0.0.1" + headers["path"]);
            var segments = uri.AbsolutePath.Trim('/').Split('/');
            headers.TryGetValue("if-match", out var ifMatch);

            if (segments.Length >= 2 && segments[0] == "mxp" && segments[1] == "devices")
            {
                lock (state)
                {
                    return segments.Length == 2 || segments[2] == string.Empty
                        ? Devices(method, HttpUtility.ParseQueryString(uri.Query), body)
                        : Device(method, segments[2], ifMatch, body);
                }
            }
            if (segments.Length == 3 && segments[0] == "mxp" && segments[1] == "doorlicenses" && segments[2] == "1")
            {
                lock (state)
                {
                    return DoorLicenses(method, ifMatch, body);
                }
            }
            return (HttpStatusCode.NotFound, "{}");
        }

        private (HttpStatusCode, string) Devices(string method, System.Collections.Specialized.NameValueCollection query, string body)
        {
            if (method == "GET")
            {
                int limit = int.TryParse(query["paginationLimit"], out var l) && l > 0 ? l : 100;
                int offset = int.TryParse(query["paginationToken"], out var o) ? o : 0;
                var page = state.Devices.OfType<JObject>().Skip(offset).Take(limit).ToList();
                var resources = new JArray();
                foreach (var device in page)
                {
                    resources.Add(DefaultView(device));
                    resources.Add(StatusView(device));
                }
                var next = offset + page.Count < state.Devices.Count ? (offset + page.Count).ToString() : string.Empty;
                return (HttpStatusCode.OK, new JObject { ["resources"] = resources, ["nextPaginationToken"] = next }.ToString(Formatting.None));
            }
            if (method == "POST")
            {
                var request = JObject.Parse(body);
                var device = new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(),
                    ["eTag"] = Guid.NewGuid().ToString("N"),
                    ["host"] = request["host"], ["port"] = request["port"], ["name"] = request["name"],
                    ["user"] = request["user"], ["password"] = request["password"],
                    ["online"] = false, ["configurableDoors"] = 0
                };
                state.Devices.Add(device);
                return (HttpStatusCode.Created, DefaultView(device).ToString(Formatting.None));
            }
            return (HttpStatusCode.MethodNotAllowed, "{}");
        }

        private (HttpStatusCode, string) Device(string method, string id, string ifMatch, string body)
        {
            var device = state.Devices.OfType<JObject>().FirstOrDefault(d => (string)d["id"] == id);
            if (device == null)
            {
                return (HttpStatusCode.NotFound, "{}");
            }
            switch (method)
            {
                case "PUT":
                    if (!string.IsNullOrEmpty(ifMatch) && ifMatch != (string)device["eTag"])
                    {
                        return (HttpStatusCode.PreconditionFailed, "{}");
                    }
                    var request = JObject.Parse(body);
                    foreach (var key in new[] { "host", "port", "name", "user", "password" })
                    {
                        if (request[key] != null && request[key].Type != JTokenType.Null)
                        {
                            device[key] = request[key];
                        }
                    }
                    device["eTag"] = Guid.NewGuid().ToString("N");
                    return (HttpStatusCode.OK, DefaultView(device).ToString(Formatting.None));
                case "DELETE":
                    device.Remove();
                    return (HttpStatusCode.NoContent, string.Empty);
                default:
                    return (HttpStatusCode.MethodNotAllowed, "{}");
            }
        }

        private (HttpStatusCode, string) DoorLicenses(string method, string ifMatch, string body)
        {
            var licenses = state.DoorLicenses;
            if (licenses["etag"] == null)
            {
                licenses["etag"] = Guid.NewGuid().ToString("N");
            }
            if (method == "PUT")
            {
                if (!string.IsNullOrEmpty(ifMatch) && ifMatch != (string)licenses["etag"])
                {
                    return (HttpStatusCode.PreconditionFailed, "{}");
                }
                licenses["licenseCount"] = (int)JObject.Parse(body)["licenseCount"];
                licenses["etag"] = Guid.NewGuid().ToString("N");
            }
            else if (method != "GET")
            {
                return (HttpStatusCode.MethodNotAllowed, "{}");
            }
            var view = new JObject
            {
                ["id"] = licenses["id"], ["etag"] = licenses["etag"], ["licenseCount"] = licenses["licenseCount"], ["existingDoorCount"] = state.DoorCount
            };
            return (HttpStatusCode.OK, view.ToString(Formatting.None));
        }

        private static JObject DefaultView(JObject device)
        {
            return new JObject
            {
                ["id"] = device["id"], ["eTag"] = device["eTag"], ["host"] = device["host"], ["port"] = device["port"],
                ["name"] = device["name"], ["user"] = device["user"]
            };
        }

        private static JObject StatusView(JObject device)
        {
            return new JObject
            {
                ["id"] = device["id"], ["online"] = device["online"] ?? false, ["model"] = device["model"], ["fwVersion"] = device["fwVersion"],
                ["serialNumber"] = device["serialNumber"], ["configurableDoors"] = device["configurableDoors"] ?? 0, ["deviceError"] = device["deviceError"]
            };
        }

        /// <summary>The password of a Basic login with an empty user name.</summary>
        private static string TokenOf(Dictionary<string, string> headers)
        {
            if (!headers.TryGetValue("authorization", out var value) || !value.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            var decoded = Encoding.ASCII.GetString(Convert.FromBase64String(value.Substring(6).Trim()));
            return decoded.StartsWith(":") ? decoded.Substring(1) : null;
        }
    }
}
