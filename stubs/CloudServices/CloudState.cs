// Stand-in for the vendor's cloud: what it keeps (accounts, sign-in sessions, access and organization tokens,
// organizations with their CA, sites and the devices their site controllers hold), loaded from a data file
// (cloud.json). See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

namespace Telvonex.Stubs.CloudServices
{
    public class CloudState
    {
        public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, (string Email, DateTime Expires)> accessTokens = new Dictionary<string, (string, DateTime)>();
        private readonly Dictionary<string, (string Email, string OrganizationId)> organizationTokens = new Dictionary<string, (string, string)>();

        public Dictionary<string, string> Accounts { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The account already signed in at the cloud in the browser (none: the sign-in page asks).</summary>
        public string SignedIn { get; set; }

        public List<CloudOrganization> Organizations { get; } = new List<CloudOrganization>();

        /// <summary>The version files the vendor's site serves, by path.</summary>
        public Dictionary<string, string> Versions { get; } = new Dictionary<string, string>();

        public List<JObject> SiteControllerEntries { get; } = new List<JObject>();

        public static CloudState Load(string file)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var state = new CloudState();
            foreach (var account in json["accounts"] ?? new JArray())
            {
                state.Accounts[(string)account["email"]] = (string)account["password"];
            }
            foreach (var organization in json["organizations"] ?? new JArray())
            {
                state.AddOrganization((string)organization["name"], (organization["members"] ?? new JArray()).Select(m => (string)m));
            }
            foreach (var version in (JObject)json["versions"] ?? new JObject())
            {
                state.Versions[version.Key] = (string)version.Value;
            }
            state.SiteControllerEntries.AddRange((json["siteControllers"] ?? new JArray()).Cast<JObject>());
            return state;
        }

        public CloudOrganization AddOrganization(string name, IEnumerable<string> members)
        {
            lock (this)
            {
                var organization = new CloudOrganization(name, members);
                Organizations.Add(organization);
                return organization;
            }
        }

        public string StartSession(string email)
        {
            lock (this)
            {
                var session = Guid.NewGuid().ToString("N");
                sessions[session] = email;
                return session;
            }
        }

        public string SessionAccount(string session)
        {
            lock (this)
            {
                return session != null && sessions.TryGetValue(session, out var email) ? email : null;
            }
        }

        public (string Token, DateTime Expires) IssueAccessToken(string email)
        {
            lock (this)
            {
                var token = Guid.NewGuid().ToString("N");
                var expires = DateTime.UtcNow + TokenLifetime;
                accessTokens[token] = (email, expires);
                return (token, expires);
            }
        }

        /// <summary>The account of a valid bearer token ("Bearer …"), else null.</summary>
        public string AccountOf(string authorization)
        {
            lock (this)
            {
                // The scheme must be exactly "Bearer " here, though HTTP treats authentication
                // scheme names as case-insensitive, so "bearer x" gives null.
                var token = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7).Trim() : null;
                return token != null && accessTokens.TryGetValue(token, out var entry) && entry.Expires > DateTime.UtcNow ? entry.Email : null;
            }
        }

        public CloudOrganization Organization(string id)
        {
            lock (this)
            {
                return Organizations.FirstOrDefault(o => o.Id == id);
            }
        }

        /// <summary>An organization token for a member of the organization, else null.</summary>
        public string IssueOrganizationToken(string email, string organizationId)
        {
            lock (this)
            {
                var organization = Organization(organizationId);
                if (organization == null || !organization.Members.Contains(email, StringComparer.OrdinalIgnoreCase))
                {
                    return null;
                }
                var token = Guid.NewGuid().ToString("N");
                organizationTokens[token] = (email, organizationId);
                return token;
            }
        }

        /// <summary>Whether the organization token was given to the account for the organization.</summary>
        public bool Permits(string organizationToken, string email, string organizationId)
        {
            lock (this)
            {
                return organizationToken != null && organizationTokens.TryGetValue(organizationToken, out var entry)
                    && (email == null || string.Equals(entry.Email, email, StringComparison.OrdinalIgnoreCase)) && entry.OrganizationId == organizationId;
            }
        }

        /// <summary>The site a site controller is provisioned for (it reports itself to the cloud), else null.</summary>
        public CloudSite SiteOf(SiteController controller)
        {
            lock (this)
            {
                return Organizations.SelectMany(o => o.Sites).FirstOrDefault(s => s.Controller == controller);
            }
        }
    }

    public class CloudOrganization
    {
        public CloudOrganization(string name, IEnumerable<string> members)
        {
            Id = Guid.NewGuid().ToString();
            Name = name;
            Members = members.ToList();
            CaKey = Pki.NewKey();
            CaCertificate = Pki.Certificate(name + " CA", CaKey.Public, null, CaKey.Private, true);
        }

        public string Id { get; }
        public string Name { get; }
        public List<string> Members { get; }
        public AsymmetricCipherKeyPair CaKey { get; }
        public X509Certificate CaCertificate { get; }
        public List<CloudSite> Sites { get; } = new List<CloudSite>();
        public bool DataCollection { get; set; }
    }

    public class CloudSite
    {
        public string Id { get; } = Guid.NewGuid().ToString();
        public string Name { get; set; }
        public string Comment { get; set; }

        /// <summary>The site controller that runs the site, once it is provisioned.</summary>
        public SiteController Controller { get; set; }
    }
}
