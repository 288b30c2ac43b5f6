// Stand-in for the vendor's edge-host site controller on a recording server: its discovery answer (plain HTTP on
// the discovery port), and over HTTPS on its API port the signing requests and provisioning that tie it to an
// organization of the cloud, and its GraphQL API for the devices of its site. It reports itself to the cloud (the
// same process) once provisioned. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;

namespace Telvonex.Stubs.CloudServices
{
    public class SiteController : IDisposable
    {
        private readonly CloudState cloud;
        private readonly string rootPassword;
        private readonly HttpListener discovery = new HttpListener();
        private readonly HttpsServer api;
        private (string SiteId, string OrganizationId, AsymmetricCipherKeyPair Server, AsymmetricCipherKeyPair Mqtt, AsymmetricCipherKeyPair Ca)? pending;

        public SiteController(JObject entry, CloudState cloud)
        {
            this.cloud = cloud;
            Host = (string)entry["host"] ?? "127.0.0.1";
            DiscoveryPort = (int?)entry["discoveryPort"] ?? 37080;
            ApiPort = (int?)entry["apiPort"] ?? 37443;
            Name = (string)entry["name"] ?? "Edge host";
            Version = (string)entry["version"] ?? "1.0.0";
            rootPassword = (string)entry["rootPassword"] ?? string.Empty;
            discovery.Prefixes.Add("http://" + Host + ":" + DiscoveryPort + "/");
            var key = Pki.NewKey();
            api = new HttpsServer(IPAddress.Parse(Host), ApiPort, Pki.ForTls(Pki.Certificate(Host, key.Public, null, key.Private, false), key.Private), Handle);
        }

        public string Id { get; } = Guid.NewGuid().ToString();
        public string Host { get; }
        public int DiscoveryPort { get; }
        public int ApiPort { get; }
        public string Name { get; }
        public string Version { get; }
        public string OrganizationId { get; private set; }
        public string OrganizationName { get; private set; }

        /// <summary>The cameras added to the site: serial number, address, name.</summary>
        public List<(string Serial, string Address, string Name)> Devices { get; } = new List<(string, string, string)>();

        public void Start()
        {
            discovery.Start();
            Task.Run(ServeDiscovery);
            api.Start();
        }

        public void Dispose()
        {
            discovery.Close();
            api.Dispose();
        }

        private void ServeDiscovery()
        {
            while (discovery.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = discovery.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var found = context.Request.Url.AbsolutePath.TrimEnd('/') == "/discovery";
                JObject answer;
                lock (this)
                {
                    answer = new JObject
                    {
                        ["pt"] = "sitecontroller", ["id"] = Id, ["name"] = Name, ["version"] = Version, ["port"] = ApiPort,
                        ["orgid"] = OrganizationId, ["orgname"] = OrganizationName, ["sctime"] = DateTime.Now.ToString("o"),
                        ["discoverport"] = DiscoveryPort, ["cloudconnected"] = OrganizationId != null, ["gqlversion"] = "2"
                    };
                }
                var bytes = Encoding.UTF8.GetBytes(found ? answer.ToString() : "Not found");
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.ContentType = found ? "application/json" : "text/plain";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (HttpStatusCode, string, string) Handle(HttpsRequest request)
        {
            lock (this)
            {
                switch (request.Method + " " + request.Path.TrimEnd('/'))
                {
                    case "GET /csr":
                        return IsRoot(request) ? SigningRequests(request) : Refuse();
                    case "POST /provision":
                        return IsRoot(request) ? Provision(request.Body) : Refuse();
                    case "POST /query":
                        return Query(request);
                    default:
                        return (HttpStatusCode.NotFound, "text/plain", "Not found");
                }
            }
        }

        private bool IsRoot(HttpsRequest request)
        {
            var authorization = request.Header("Authorization");
            return authorization != null && authorization.StartsWith("Basic ")
                && Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())) == "root:" + rootPassword;
        }

        private static (HttpStatusCode, string, string) Refuse() => (HttpStatusCode.Unauthorized, "text/plain", "Unauthorized");

        /// <summary>New keys for the site; their signing requests go to the cloud.</summary>
        private (HttpStatusCode, string, string) SigningRequests(HttpsRequest request)
        {
            request.Query.TryGetValue("siteId", out var siteId);
            request.Query.TryGetValue("orgId", out var organizationId);
            pending = (siteId, organizationId, Pki.NewKey(), Pki.NewKey(), Pki.NewKey());
            var answer = new JObject
            {
                ["serverCSRPem"] = Pki.SigningRequest(Host, pending.Value.Server),
                ["mqttCSRPem"] = Pki.SigningRequest(Id, pending.Value.Mqtt),
                ["caCSRPem"] = Pki.SigningRequest(Name + " CA", pending.Value.Ca)
            };
            return (HttpStatusCode.OK, "application/json", answer.ToString());
        }

        /// <summary>Takes the certificates signed for the keys of the last signing requests by the organization's CA.</summary>
        private (HttpStatusCode, string, string) Provision(string body)
        {
            JObject request;
            try
            {
                request = JObject.Parse(body ?? string.Empty);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return (HttpStatusCode.BadRequest, "text/plain", "Not JSON");
            }
            var caCertificate = Pki.ReadCertificate((string)request["OrgCaCertPem"]);
            var certificates = new[] { ("ScServerCertPem", pending?.Server), ("ScMqttCertPem", pending?.Mqtt), ("ScCaCertPem", pending?.Ca) };
            foreach (var (field, key) in certificates)
            {
                var certificate = Pki.ReadCertificate((string)request[field]);
                if (key == null || caCertificate == null || certificate == null || !certificate.GetPublicKey().Equals(key.Public) || !SignedBy(certificate, caCertificate))
                {
                    return (HttpStatusCode.BadRequest, "text/plain", field + " is not signed for this site controller by the organization's CA");
                }
            }
            var organization = cloud.Organization(pending.Value.OrganizationId);
            var site = organization?.Sites.FirstOrDefault(s => s.Id == pending.Value.SiteId);
            if (site == null || !organization.CaCertificate.Equals(caCertificate))
            {
                return (HttpStatusCode.BadRequest, "text/plain", "No such site in the organization");
            }
            OrganizationId = organization.Id;
            OrganizationName = (string)request["OrgName"];
            site.Controller = this;
            pending = null;
            return (HttpStatusCode.OK, "application/json", new JObject { ["status"] = "provisioned" }.ToString());
        }

        private static bool SignedBy(Org.BouncyCastle.X509.X509Certificate certificate, Org.BouncyCastle.X509.X509Certificate ca)
        {
            try
            {
                certificate.Verify(ca.GetPublicKey());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The site's API: only for a provisioned site controller and a user the cloud let into its organization.</summary>
        private (HttpStatusCode, string, string) Query(HttpsRequest request)
        {
            var account = cloud.AccountOf(request.Header("Authorization"));
            if (OrganizationId == null || account == null || !cloud.Permits(request.Header("x-telvonex-user-permission"), account, OrganizationId))
            {
                return Refuse();
            }
            var query = Gql.Query(request.Body) ?? string.Empty;
            if (Gql.Asks(query, "discoverAndAddDevices"))
            {
                foreach (var device in Gql.ListArgument(query, "listOfDevices"))
                {
                    device.TryGetValue("serialNumber", out var serial);
                    device.TryGetValue("ip", out var address);
                    device.TryGetValue("niceName", out var name);
                    if (string.IsNullOrEmpty(serial) || string.IsNullOrEmpty(address))
                    {
                        return (HttpStatusCode.OK, "application/json", Gql.Error("A device needs a serial number and an address"));
                    }
                    Devices.RemoveAll(d => d.Serial == serial);
                    Devices.Add((serial, address, name));
                }
                return (HttpStatusCode.OK, "application/json", Gql.Data("discoverAndAddDevices", new JObject { ["groupId"] = Guid.NewGuid().ToString() }));
            }
            if (Gql.Asks(query, "updateDevice"))
            {
                var arguments = Gql.Arguments(query);
                var index = Devices.FindIndex(d => d.Serial == arguments["id"]);
                if (index < 0)
                {
                    return (HttpStatusCode.OK, "application/json", Gql.Error("No device " + arguments["id"]));
                }
                Devices[index] = (Devices[index].Serial, Devices[index].Address, arguments["name"]);
                return (HttpStatusCode.OK, "application/json", Gql.Data("updateDevice", new JObject { ["id"] = arguments["id"] }));
            }
            if (Gql.Asks(query, "updateSiteV2"))
            {
                var arguments = Gql.Arguments(query);
                var site = cloud.SiteOf(this);
                site.Name = arguments["name"];
                if (arguments.TryGetValue("comment", out var comment) && comment != null)
                {
                    site.Comment = comment;
                }
                return (HttpStatusCode.OK, "application/json", Gql.Data("updateSiteV2", new JObject { ["site"] = new JObject { ["name"] = site.Name } }));
            }
            if (Gql.Asks(query, "devices"))
            {
                var devices = new JArray(Devices.Select(d => new JObject { ["id"] = d.Serial, ["moniker"] = d.Name, ["address"] = d.Address }));
                return (HttpStatusCode.OK, "application/json", Gql.Data("devices", new JObject { ["devices"] = devices }));
            }
            return (HttpStatusCode.OK, "application/json", Gql.Error("Unknown query"));
        }
    }
}
