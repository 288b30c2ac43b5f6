// Stand-in for the network cameras and speakers of the site: the HTTP server of one device. It checks the
// credentials (Basic or Digest, as the site's AuthenticationType says) and serves the CGI paths from the
// device's state. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;

namespace Telvonex.Stubs.Camera
{
    public class CameraServer : IDisposable
    {
        private const string Realm = "Camera stand-in";
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> nonces = new HashSet<string>();
        private readonly string userName;
        private readonly string password;

        private CameraServer(Item hardware, JObject json)
        {
            Name = hardware.Name;
            Address = new Uri(hardware.Properties["Address"]);
            userName = hardware.Properties.TryGetValue("UserName", out var user) ? user : "root";
            password = hardware.Properties.TryGetValue("Password", out var pass) ? pass : string.Empty;
            AuthenticationType = hardware.Properties.TryGetValue("AuthenticationType", out var type) && type == "Basic" ? "Basic" : "Digest";
            State = new CameraState(hardware, json);
            Apis = new DeviceApis(State, json);
            PlateLists = new PlateLists(State);
            DeviceAssistant = new DeviceAssistantApis(hardware.Name, State, json);
            TransformTables = new TransformTables(json);
            AudioSite = new AudioSite(json);
            Accounts = new CameraAccounts(userName, password);
        }

        public string Name { get; }
        public Uri Address { get; }
        public string AuthenticationType { get; }
        public CameraState State { get; }
        public DeviceApis Apis { get; }
        public PlateLists PlateLists { get; }
        public DeviceAssistantApis DeviceAssistant { get; }
        public TransformTables TransformTables { get; }
        public AudioSite AudioSite { get; }
        public CameraAccounts Accounts { get; }

        /// <summary>Starts a server for each hardware of the site that has an address (all, or those named).</summary>
        public static List<CameraServer> StartAll(SiteFile site, IList<string> names)
        {
            return site.AllItems
                .Where(i => i.FQID.Kind == Kind.Hardware && i.Properties.ContainsKey("Address") && !i.Properties.ContainsKey("Driver"))
                .Where(i => names == null || names.Count == 0 || names.Any(n => string.Equals(n, i.Name, StringComparison.OrdinalIgnoreCase) || n == i.FQID.ObjectId.ToString()))
                .Select(i => Start(i, site.JsonOf(i.FQID.ObjectId)))
                .ToList();
        }

        public static CameraServer Start(Item hardware, JObject json)
        {
            var server = new CameraServer(hardware, json);
            server.listener.Prefixes.Add(new UriBuilder(server.Address.Scheme, server.Address.Host, server.Address.Port, "/").Uri.ToString());
            server.listener.Start();
            new Thread(server.Serve) { IsBackground = true, Name = "Camera " + server.Name }.Start();
            return server;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (!Authorized(context.Request))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", Challenge());
                    Write(response, "401 Unauthorized");
                    return;
                }
                var path = context.Request.Url.AbsolutePath.TrimStart('/');
                var content = ReadBody(context.Request);
                var query = Query(context.Request, content);
                string body;
                switch (path)
                {
                    case "telvonex-cgi/param.cgi":
                    case "telvonex-cgi/view/param.cgi":
                    case "telvonex-cgi/admin/param.cgi":
                        body = (query.TryGetValue("action", out var action) && action == "listdefinitions" ? Apis.ParameterDefinitions(query) : null)
                               ?? State.Param(query);
                        break;
                    case "telvonex-cgi/applications/list.cgi":
                        body = State.ListApplications();
                        break;
                    case "telvonex-cgi/applications/control.cgi":
                        body = State.ControlApplication(query);
                        break;
                    case "telvonex-cgi/admin/pwdgrp.cgi":
                        body = Accounts.PasswordGroups(query);
                        break;
                    case "telvonex-cgi/packagemanager.cgi":
                        body = State.PackageManager(content);
                        break;
                    case "telvonex-cgi/transform-table.cgi":
                        body = TransformTables.Handle(content);
                        if (body == null)
                        {
                            response.StatusCode = 404;
                            body = "404 Not Found";
                        }
                        break;
                    default:
                        body = Apis.Handle(path, query, content) ?? PlateLists.Handle(path, query) ?? AudioSite.Handle(context.Request.HttpMethod, path, content)
                               ?? DeviceAssistant.Handle(path, content);
                        if (body == null)
                        {
                            response.StatusCode = 404;
                            body = "404 Not Found";
                        }
                        break;
                }
                Write(response, body);
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                Write(response, ex.Message);
            }
        }

        private static void Write(HttpListenerResponse response, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            if ((request.HttpMethod != "POST" && request.HttpMethod != "PATCH") || !request.HasEntityBody)
            {
                return null;
            }
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>The query of the URL, and for a form POST also the body's.</summary>
        private static Dictionary<string, string> Query(HttpListenerRequest request, string body)
        {
            var text = request.Url.Query.TrimStart('?');
            if (body != null && !body.TrimStart().StartsWith("{", StringComparison.Ordinal) && !body.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                text = text.Length == 0 ? body : text + "&" + body;
            }
            var result = new Dictionary<string, string>();
            foreach (var part in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                var key = Uri.UnescapeDataString((equals < 0 ? part : part.Substring(0, equals)).Replace('+', ' '));
                var value = equals < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(equals + 1).Replace('+', ' '));
                result[key] = value;
            }
            return result;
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

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (string.IsNullOrEmpty(header))
            {
                return false;
            }
            if (AuthenticationType == "Basic")
            {
                if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                int colon = pair.IndexOf(':');
                var basicPassword = colon < 0 ? null : Accounts.PasswordOf(pair.Substring(0, colon));
                return basicPassword != null && pair.Substring(colon + 1) == basicPassword;
            }
            if (!header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var fields = DigestFields(header.Substring(7));
            string Field(string name) => fields.TryGetValue(name, out var value) ? value : null;
            lock (nonces)
            {
                if (Field("nonce") == null || !nonces.Contains(Field("nonce")))
                {
                    return false;
                }
            }
            var accountPassword = Accounts.PasswordOf(Field("username"));
            if (accountPassword == null || Field("realm") != Realm)
            {
                return false;
            }
            var ha1 = Md5(Field("username") + ":" + Realm + ":" + accountPassword);
            // The digest's uri goes into the hash but is never compared with the path of the
            // request. The Digest standard has a server check that the two name the same resource
            // and refuse a mismatch with 400 Bad Request; this stub accepts a response computed
            // for any uri.
            var ha2 = Md5(request.HttpMethod + ":" + Field("uri"));
            var expected = Field("qop") == null
                ? Md5(ha1 + ":" + Field("nonce") + ":" + ha2)
                : Md5(ha1 + ":" + Field("nonce") + ":" + Field("nc") + ":" + Field("cnonce") + ":" + Field("qop") + ":" + ha2);
            return string.Equals(expected, Field("response"), StringComparison.OrdinalIgnoreCase);
        }

        private static Dictionary<string, string> DigestFields(string text)
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && (text[i] == ',' || char.IsWhiteSpace(text[i])))
                {
                    i++;
                }
                int equals = text.IndexOf('=', i);
                if (equals < 0)
                {
                    break;
                }
                var name = text.Substring(i, equals - i).Trim();
                i = equals + 1;
                string value;
                if (i < text.Length && text[i] == '"')
                {
                    int end = text.IndexOf('"', i + 1);
                    value = text.Substring(i + 1, end - i - 1);
                    i = end + 1;
                }
                else
                {
                    int end = text.IndexOf(',', i);
                    end = end < 0 ? text.Length : end;
                    value = text.Substring(i, end - i).Trim();
                    i = end;
                }
                fields[name] = value;
            }
            return fields;
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
