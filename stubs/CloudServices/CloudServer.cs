// Stand-in for the vendor's cloud on one plain-HTTP address: the sign-in pages the browser window shows (/login,
// /callback and /token give the signed-in account's token), the organization API (/query, GraphQL), the organization authorizer (/organization/{id}),
// the data-collection opt-in (/sites/{id}/optin) and the vendor's version files (…/ver.txt), all from its state.
// See the README.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.CloudServices
{
    public class CloudServer : IDisposable
    {
        public const string SessionCookie = "cloud_session";
        private readonly HttpListener listener = new HttpListener();

        public CloudServer(CloudState state, int port)
        {
            State = state;
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
        }

        public CloudState State { get; }

        /// <summary>The address the settings point at (TELVONEX_CLOUD_URL, TELVONEX_CLOUD_LOGIN_URL).</summary>
        public string Address { get; }

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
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
                Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var path = request.Url.AbsolutePath;
            var status = HttpStatusCode.OK;
            var contentType = "application/json";
            string text;
            try
            {
                if (path == "/login")
                {
                    text = SignIn(request, response, ref status, ref contentType);
                }
                else if (path == "/")
                {
                    // The sign-in start page: on to the sign-in, then back to the callback.
                    status = HttpStatusCode.Redirect;
                    context.Response.RedirectLocation = "/login?redirectUrl=" + Uri.EscapeDataString(Address + "/callback");
                    text = string.Empty;
                }
                else if (path == "/token" || path == "/callback")
                {
                    text = Token(request, ref status);
                }
                else if (path == "/query" && request.HttpMethod == "POST")
                {
                    text = Query(request, body, ref status);
                }
                else if (path.StartsWith("/organization/") && request.HttpMethod == "GET")
                {
                    var token = State.IssueOrganizationToken(State.AccountOf(request.Headers["Authorization"]), path.Substring("/organization/".Length));
                    status = token == null ? HttpStatusCode.Forbidden : HttpStatusCode.OK;
                    text = token == null ? "{\"message\":\"Forbidden\"}" : new JObject { ["token"] = token }.ToString();
                }
                else if (path.StartsWith("/sites/") && path.EndsWith("/optin") && request.HttpMethod == "PUT")
                {
                    text = OptIn(request, path.Substring("/sites/".Length, path.Length - "/sites/".Length - "/optin".Length), ref status);
                }
                else if (path.EndsWith("/ver.txt") && State.Versions.TryGetValue(path, out var version))
                {
                    contentType = "text/plain";
                    text = version;
                }
                else
                {
                    status = HttpStatusCode.NotFound;
                    contentType = "text/plain";
                    text = "Not found";
                }
            }
            catch (Exception ex)
            {
                status = HttpStatusCode.InternalServerError;
                contentType = "text/plain";
                text = ex.Message;
            }
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = (int)status;
            response.ContentType = contentType + "; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// A browser with a session goes on to the redirect address; so does one when an account is already signed in at
        /// the cloud (State.SignedIn). Otherwise the browser is asked for the account (Basic) and the password checked.
        /// </summary>
        private string SignIn(HttpListenerRequest request, HttpListenerResponse response, ref HttpStatusCode status, ref string contentType)
        {
            contentType = "text/html";
            var email = State.SessionAccount(request.Cookies[SessionCookie]?.Value);
            if (email == null && State.SignedIn != null)
            {
                email = State.SignedIn;
            }
            var authorization = request.Headers["Authorization"];
            if (email == null && authorization != null && authorization.StartsWith("Basic "))
            {
                var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2);
                if (credentials.Length == 2 && State.Accounts.TryGetValue(credentials[0], out var password) && password == credentials[1])
                {
                    email = credentials[0];
                }
            }
            if (email == null)
            {
                status = HttpStatusCode.Unauthorized;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"Cloud sign-in\"");
                return "<html><body><p>Sign in with your cloud account</p></body></html>";
            }
            response.AppendCookie(new Cookie(SessionCookie, State.StartSession(email), "/"));
            status = HttpStatusCode.Redirect;
            response.RedirectLocation = request.QueryString["redirectUrl"] ?? "/callback";
            return "<html><body><p>Signed in</p></body></html>";
        }

        private string Token(HttpListenerRequest request, ref HttpStatusCode status)
        {
            var email = State.SessionAccount(request.Cookies[SessionCookie]?.Value);
            if (email == null)
            {
                status = HttpStatusCode.Unauthorized;
                return "{\"message\":\"Not signed in\"}";
            }
            var (token, expires) = State.IssueAccessToken(email);
            var answer = new JObject { ["access_token"] = token, ["expires_at"] = new DateTimeOffset(expires).ToUnixTimeSeconds().ToString() };
            if (request.QueryString["userinfo"] == "1" || request.Url.AbsolutePath == "/callback")
            {
                answer["userinfo"] = new JObject { ["email"] = email };
            }
            return answer.ToString();
        }

        private string OptIn(HttpListenerRequest request, string organizationId, ref HttpStatusCode status)
        {
            var organization = State.Organization(organizationId);
            var email = State.AccountOf(request.Headers["Authorization"]);
            if (organization == null || email == null || !organization.Members.Contains(email, StringComparer.OrdinalIgnoreCase))
            {
                status = HttpStatusCode.Forbidden;
                return "{\"message\":\"Forbidden\"}";
            }
            organization.DataCollection = true;
            return new JObject { ["organizationId"] = organization.Id, ["optIn"] = true }.ToString();
        }

        /// <summary>The organization API: organizations of the user, and with the organization's token its CA, sites, devices, new sites and signed certificates.</summary>
        private string Query(HttpListenerRequest request, string body, ref HttpStatusCode status)
        {
            var email = State.AccountOf(request.Headers["Authorization"]);
            if (email == null)
            {
                status = HttpStatusCode.Unauthorized;
                return "{\"message\":\"Unauthorized\"}";
            }
            // Only string literals written inline in the query text are read as arguments, and the
            // body's "variables" object is ignored, unlike a GraphQL server, which substitutes
            // variables into the query.
            var query = Gql.Query(body) ?? string.Empty;
            var arguments = Gql.Arguments(query);
            var permission = request.Headers["x-telvonex-user-permission"];
            // One root field decides the whole answer: the first matching branch below returns
            // that field alone, unlike a GraphQL server, which resolves every field the query asks
            // for.
            if (Gql.Asks(query, "organizationsV3"))
            {
                var items = State.Organizations.Where(o => o.Members.Contains(email, StringComparer.OrdinalIgnoreCase)).Select(o => new JObject { ["id"] = o.Id, ["name"] = o.Name });
                return Gql.Data("organizationsV3", new JObject { ["items"] = new JArray(items) });
            }
            if (Gql.Asks(query, "setupOrganization"))
            {
                var organization = State.AddOrganization(arguments["name"], new[] { email });
                return Gql.Data("setupOrganization", new JObject { ["organizationId"] = organization.Id, ["name"] = organization.Name, ["ca_certificate"] = new JObject { ["pem"] = Pki.ToPem(organization.CaCertificate) } });
            }
            var organizationId = arguments.TryGetValue("organizationId", out var id) ? id : arguments.TryGetValue("id", out id) ? id : null;
            var target = State.Organization(organizationId);
            if (target == null || !State.Permits(permission, email, target.Id))
            {
                return Gql.Error("Not permitted in organization " + organizationId);
            }
            lock (State)
            {
                if (Gql.Asks(query, "registerSite"))
                {
                    var site = new CloudSite { Name = arguments["name"], Comment = arguments["comment"] };
                    target.Sites.Add(site);
                    return Gql.Data("registerSite", new JObject { ["id"] = site.Id, ["name"] = site.Name, ["comment"] = site.Comment });
                }
                if (Gql.Asks(query, "provisionSite"))
                {
                    if (!target.Sites.Any(s => s.Id == arguments["id"]))
                    {
                        return Gql.Error("No site " + arguments["id"]);
                    }
                    var signed = new JObject();
                    foreach (var name in new[] { "scServerCert", "scMqttCert", "scCaCert" })
                    {
                        signed[name] = new JObject { ["pem"] = Pki.Sign(arguments[name + "Csr"], target.CaCertificate, target.CaKey.Private) };
                    }
                    return Gql.Data("provisionSite", signed);
                }
                var answer = new JObject { ["id"] = target.Id, ["name"] = target.Name, ["caCertificate"] = new JObject { ["pem"] = Pki.ToPem(target.CaCertificate) } };
                var provisioned = target.Sites.Where(s => s.Controller != null).ToList();
                if (Gql.Asks(query, "sites"))
                {
                    answer["sites"] = new JObject
                    {
                        ["sites"] = new JArray(target.Sites.Select(s => new JObject
                        {
                            ["id"] = s.Id, ["name"] = s.Name, ["comment"] = s.Comment, ["hostname"] = s.Controller?.Host, ["version"] = s.Controller?.Version,
                            ["devicesPartOfSiteCount"] = s.Controller?.Devices.Count ?? 0, ["apiPort"] = s.Controller?.ApiPort ?? 0,
                            ["localIPs"] = new JObject { ["items"] = new JArray(s.Controller == null ? new JObject[0] : new[] { new JObject { ["ip"] = s.Controller.Host, ["port"] = s.Controller.DiscoveryPort } }) }
                        }))
                    };
                }
                if (Gql.Asks(query, "devices"))
                {
                    var devices = provisioned.SelectMany(s => s.Controller.Devices).Select(d => new JObject { ["id"] = d.Serial, ["name"] = d.Name, ["serial"] = d.Serial, ["address"] = d.Address });
                    answer["devices"] = new JObject { ["devices"] = new JArray(devices) };
                }
                return Gql.Data("organization", answer);
            }
        }
    }
}
