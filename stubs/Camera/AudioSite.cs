// Stand-in for the network speakers' audio site API: the site leader's configuration (sites, zones, devices, sinks, sources,
// source selections, destination configs and a datastore), discovered as "audio-site-conf" through getApiList, read with GET
// vapix/audio-site/v<version>/<collection>[/<id>] and changed with a JSON-patch batch (PATCH vapix/audio-site/v<version>: add,
// replace, remove, merge; all or nothing). A speaker offers it when its site entry's "camera" object holds
//   "audioSite": { "version": "3.8", "sites": [...], "zones": [...], "devices": [...], "sinks": [...], "sources": [...],
//                  "sourceSelections": [...], "destinationConfigs": [...], "datastore": {} }
// (objects with "id"; references are { "type": "reference", "id" }). See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.Camera
{
    public class AudioSite
    {
        private const string ApiId = "audio-site-conf";
        private const string ApiPath = "vapix/audio-site/v";
        private static readonly string[] Collections = { "sites", "zones", "devices", "sinks", "sources", "sourceSelections", "destinationConfigs" };
        private readonly object sync = new object();
        private readonly string version;
        private JObject configuration;

        public AudioSite(JObject json)
        {
            if (json?["camera"]?["audioSite"] is JObject audioSite)
            {
                version = (string)audioSite["version"] ?? "1.0";
                configuration = (JObject)audioSite.DeepClone();
                configuration.Remove("version");
                foreach (var name in Collections.Where(n => !(configuration[n] is JArray)))
                {
                    configuration[name] = new JArray();
                }
                if (!(configuration["datastore"] is JObject))
                {
                    configuration["datastore"] = new JObject();
                }
            }
        }

        /// <summary>The objects of one collection as the device holds them now (empty when it has no audio site).</summary>
        public IReadOnlyList<JObject> Objects(string collection)
        {
            lock (sync)
            {
                return ((configuration?[collection] as JArray) ?? new JArray()).Select(o => (JObject)o.DeepClone()).ToList();
            }
        }

        /// <summary>The answer to a request on the audio site paths; null when the path is not its own (or the device has no audio site).</summary>
        public string Handle(string method, string path, string body)
        {
            if (path == "telvonex-cgi/apidiscovery.cgi")
            {
                return ApiDiscovery(body);
            }
            if (configuration == null || !path.StartsWith(ApiPath + version, StringComparison.Ordinal))
            {
                return null;
            }
            var rest = path.Substring(ApiPath.Length + version.Length);
            lock (sync)
            {
                if (rest.Length == 0)
                {
                    return method == "PATCH" ? Batch(body) : null;
                }
                var parts = rest.TrimStart('/').Split('/');
                if (method != "GET" || !Collections.Contains(parts[0]) || parts.Length > 2)
                {
                    return null;
                }
                var collection = (JArray)configuration[parts[0]];
                return parts.Length == 1 ? collection.ToString(Formatting.None) : Find(collection, parts[1])?.ToString(Formatting.None);
            }
        }

        /// <summary>getApiList asking for the audio site API: it is listed with its version when the device offers it.</summary>
        private string ApiDiscovery(string body)
        {
            JObject request;
            try
            {
                request = JObject.Parse(body ?? string.Empty);
            }
            catch (JsonReaderException)
            {
                return null;
            }
            var ids = ((string)request["params"]?["id"] ?? string.Empty).Split(',').Select(i => i.Trim());
            if ((string)request["method"] != "getApiList" || !ids.Contains(ApiId))
            {
                return null;
            }
            var list = new JArray();
            if (configuration != null)
            {
                list.Add(new JObject { ["id"] = ApiId, ["name"] = "Audio Site Configuration", ["version"] = version });
            }
            return new JObject
            {
                ["apiVersion"] = request["apiVersion"] ?? "1.0", ["context"] = request["context"], ["method"] = request["method"],
                ["data"] = new JObject { ["apiList"] = list }
            }.ToString(Formatting.None);
        }

        /// <summary>Applies the operations to a copy and keeps it only when every one of them applies.</summary>
        private string Batch(string body)
        {
            var operations = JArray.Parse(body ?? "[]");
            var changed = (JObject)configuration.DeepClone();
            foreach (JObject operation in operations)
            {
                Apply(changed, (string)operation["op"], (string)operation["path"], operation["value"]);
            }
            configuration = changed;
            return string.Empty;
        }

        private static void Apply(JObject root, string op, string path, JToken value)
        {
            var parts = (path ?? string.Empty).Trim('/').Split('/');
            if (op == "merge" && parts.Length == 1 && root[parts[0]] is JObject target)
            {
                target.Merge(value);
                return;
            }
            if (!(root[parts[0]] is JArray collection) || parts.Length < 2 || !Collections.Contains(parts[0]))
            {
                throw new InvalidOperationException(op + " " + path + ": no such collection");
            }
            var item = Find(collection, parts[1]);
            if (parts.Length == 2)
            {
                switch (op)
                {
                    case "add" when item == null && value is JObject added:
                        added = (JObject)added.DeepClone();
                        added["id"] = parts[1];
                        collection.Add(added);
                        return;
                    case "replace" when item != null && value is JObject replacement:
                        replacement = (JObject)replacement.DeepClone();
                        replacement["id"] = parts[1];
                        item.Replace(replacement);
                        return;
                    case "remove" when item != null:
                        item.Remove();
                        return;
                }
            }
            else if (item != null && parts.Length == 3 && (op == "replace" || op == "add") && parts[2] != "id")
            {
                item[parts[2]] = value?.DeepClone() ?? JValue.CreateNull();
                return;
            }
            throw new InvalidOperationException(op + " " + path + ": refused");
        }

        private static JObject Find(JArray collection, string id)
        {
            return collection.OfType<JObject>().FirstOrDefault(o => (string)o["id"] == id);
        }
    }
}
