// Stand-in for the application store the device assistant asks for newer releases of a device's applications: a
// small HTTP server working from its own data file (store.json: products with the hardware ids they have,
// applications with their releases, each release's file, release notes, products and firmware range). A release's
// hash is the SHA-256 of its file. The device assistant reaches it through the setting TELVONEX_APP_STORE_URL.
//   GET api/acaps?hardwareId=X           the applications with releases for X's products (and their releases)
//   GET api/releases/{id}/binary         the release's file
//   GET api/releases/{id}/relnotes       the release's notes
// See the README.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.AppStore
{
    public class StoreServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private readonly JObject data;

        private StoreServer(string prefix, string dataFile)
        {
            Prefix = prefix.EndsWith("/", StringComparison.Ordinal) ? prefix : prefix + "/";
            folder = Path.GetDirectoryName(Path.GetFullPath(dataFile));
            data = JObject.Parse(File.ReadAllText(dataFile));
        }

        public string Prefix { get; }

        /// <summary>Serves the store of the data file at the prefix (e.g. http://127.0.0.1:18095/).</summary>
        public static StoreServer Start(string prefix, string dataFile)
        {
            var server = new StoreServer(prefix, dataFile);
            server.listener.Prefixes.Add(server.Prefix);
            server.listener.Start();
            new Thread(server.Serve) { IsBackground = true, Name = "Application store" }.Start();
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
                var path = context.Request.Url.AbsolutePath.Trim('/');
                Match release = Regex.Match(path, @"^api/releases/(\d+)/(binary|relnotes)$");
                if (path == "api/acaps")
                {
                    Write(response, "application/json", Encoding.UTF8.GetBytes(Acaps(context.Request.QueryString["hardwareId"] ?? string.Empty)));
                }
                else if (release.Success && FindRelease(int.Parse(release.Groups[1].Value)) is JObject found)
                {
                    if (release.Groups[2].Value == "binary")
                    {
                        Write(response, "application/octet-stream", File.ReadAllBytes(FileOf(found)));
                    }
                    else
                    {
                        Write(response, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes((string)found["releaseNotes"] ?? string.Empty));
                    }
                }
                else
                {
                    response.StatusCode = 404;
                    Write(response, "text/plain", Encoding.UTF8.GetBytes("404 Not Found"));
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                Write(response, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        /// <summary>The applications with releases for the products that have the hardware id.</summary>
        private string Acaps(string hardwareId)
        {
            var products = (data["products"] ?? new JArray())
                .Where(p => (p["hardwareIds"] ?? new JArray()).Any(h => string.Equals((string)h, hardwareId, StringComparison.OrdinalIgnoreCase)))
                .ToDictionary(p => (int)p["piaId"], p => (string)p["name"]);
            var acaps = new JArray();
            foreach (var application in data["applications"] ?? new JArray())
            {
                var downloadables = new JArray();
                foreach (var release in application["releases"] ?? new JArray())
                {
                    var releaseProducts = (release["products"] ?? new JArray()).Select(p => (int)p).Where(products.ContainsKey).ToList();
                    if (releaseProducts.Count == 0)
                    {
                        continue;
                    }
                    var firmware = new JObject();
                    foreach (var bound in new[] { "minVersion", "maxVersion" })
                    {
                        if (!string.IsNullOrEmpty((string)release["firmware"]?[bound]))
                        {
                            firmware[bound] = release["firmware"][bound];
                        }
                    }
                    firmware["excludedVersions"] = release["firmware"]?["excludedVersions"]?.DeepClone() ?? new JArray();
                    downloadables.Add(new JObject
                    {
                        ["id"] = release["id"],
                        ["acapVersion"] = new JObject { ["id"] = application["id"], ["version"] = release["version"] },
                        ["compatibleProducts"] = new JArray(releaseProducts.Select(p => new JObject { ["piaId"] = p, ["name"] = products[p] })),
                        ["hash"] = Sha256(File.ReadAllBytes(FileOf(release))),
                        ["firmware"] = firmware
                    });
                }
                if (downloadables.Count > 0)
                {
                    acaps.Add(new JObject { ["id"] = application["id"], ["name"] = application["name"], ["downloadables"] = downloadables });
                }
            }
            return acaps.ToString(Formatting.None);
        }

        private JObject FindRelease(int id)
        {
            return (data["applications"] ?? new JArray()).SelectMany(a => a["releases"] ?? new JArray()).OfType<JObject>().FirstOrDefault(r => (int)r["id"] == id);
        }

        private string FileOf(JToken release)
        {
            return Path.Combine(folder, (string)release["file"]);
        }

        private static string Sha256(byte[] bytes)
        {
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(bytes).Select(b => b.ToString("x2")));
            }
        }

        private static void Write(HttpListenerResponse response, string contentType, byte[] bytes)
        {
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
