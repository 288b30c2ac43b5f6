// Stand-in for the VMS SDK (VideoOS.*): not an SDK type; reads the site data file (stubs/site/site.json) that
// Configuration, EnvironmentManager, the login and the configuration API stand-ins answer from. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace VideoOS.Platform
{
    /// <summary>
    /// The site the stand-in VMS runs: a management server whose children are the other servers, their
    /// hardware and devices, plus users, roles, services and options. The file is named by
    /// <see cref="Load"/> (the host's --site), else by the environment variable TELVONEX_SITE, else
    /// site/site.json beside this assembly.
    /// </summary>
    public class SiteFile
    {
        private static SiteFile current;
        private readonly Dictionary<Guid, Item> byId = new Dictionary<Guid, Item>();
        private readonly Dictionary<Guid, JObject> jsonById = new Dictionary<Guid, JObject>();

        public static SiteFile Current
        {
            get
            {
                if (current == null)
                {
                    current = new SiteFile(DefaultPath());
                }
                return current;
            }
        }

        /// <summary>Reads the site file and makes it the site of this process.</summary>
        public static SiteFile Load(string path)
        {
            current = new SiteFile(path);
            return current;
        }

        public static string DefaultPath()
        {
            var path = Environment.GetEnvironmentVariable("TELVONEX_SITE");
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            var dir = Path.GetDirectoryName(typeof(SiteFile).Assembly.Location);
            return Path.Combine(dir, "site", "site.json");
        }

        private SiteFile(string path)
        {
            FilePath = Path.GetFullPath(path);
            Json = JObject.Parse(File.ReadAllText(FilePath));
            Name = (string)Json["name"];
            Product = (string)Json["product"];
            var management = (JObject)Json["managementServer"];
            ManagementServer = ReadItem(management, null, null);
            SiteItem = new Item(ManagementServer.FQID, Name ?? ManagementServer.Name);
            foreach (var child in Json["childSites"] ?? new JArray())
            {
                var childSite = ReadItem((JObject)child, null, null);
                childSite.parent = SiteItem;
                SiteItem.children.Add(new Item(childSite.FQID, childSite.Name) { parent = SiteItem });
            }
            Options = (Json["options"] as JObject)?.Properties().ToDictionary(p => p.Name, p => (string)p.Value) ?? new Dictionary<string, string>();
            Users = Json["users"] as JArray ?? new JArray();
            Roles = Json["roles"] as JArray ?? new JArray();
            DeviceGroups = Json["deviceGroups"] as JArray ?? new JArray();
            foreach (var role in Roles)
            {
                Add(new Item(new FQID(ManagementServer.FQID.ServerId, Guid.Empty, (Guid)role["id"], FolderType.No, Kind.Role), (string)role["name"]));
            }
            foreach (var user in Users)
            {
                if (user["id"] != null)
                {
                    Add(new Item(new FQID(ManagementServer.FQID.ServerId, Guid.Empty, (Guid)user["id"], FolderType.No, Kind.User), (string)user["name"]));
                }
            }
        }

        public string FilePath { get; }
        public JObject Json { get; }
        public string Name { get; }
        public string Product { get; }

        /// <summary>The management server: its FQID is the master site; its children are the site's servers.</summary>
        public Item ManagementServer { get; }

        /// <summary>The site as EnvironmentManager.GetSiteItem gives it: its children are the child sites.</summary>
        public Item SiteItem { get; }

        public Dictionary<string, string> Options { get; }
        public JArray Users { get; }
        public JArray Roles { get; }

        /// <summary>The device groups: "kind" (Camera, Speaker or Output), "id", "name", "devices" (ids) and "groups" (sub-groups).</summary>
        public JArray DeviceGroups { get; }

        /// <summary>The user the VMS programs log on with: "logonUser", else the first user.</summary>
        public JToken LogonUser
        {
            get
            {
                var name = (string)Json["logonUser"];
                return Users.FirstOrDefault(u => (string)u["name"] == name) ?? Users.FirstOrDefault();
            }
        }

        public IEnumerable<Item> AllItems => byId.Values;

        public Item Find(Guid id, Guid kind)
        {
            return byId.TryGetValue(id, out var item) && (kind == Guid.Empty || item.FQID.Kind == kind) ? item : null;
        }

        /// <summary>The file's entry of an item (for the stand-ins that keep more than the item holds).</summary>
        public JObject JsonOf(Guid id)
        {
            return jsonById.TryGetValue(id, out var json) ? json : null;
        }

        public Item FindByName(string name)
        {
            return byId.Values.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The hardware item above a device (or the item itself when it is hardware).</summary>
        public Item HardwareOf(Item item)
        {
            while (item != null && item.FQID.Kind != Kind.Hardware)
            {
                item = item.parent;
            }
            return item;
        }

        /// <summary>Takes an item and the items under it out of the site (this process only).</summary>
        public void Remove(Item item)
        {
            foreach (var child in item.GetChildren())
            {
                Remove(child);
            }
            item.parent?.children.Remove(item);
            byId.Remove(item.FQID.ObjectId);
        }

        private void Add(Item item)
        {
            byId[item.FQID.ObjectId] = item;
        }

        /// <summary>
        /// An item of the file: "kind" (a Kind name), "id", "name", optional "type"/"host"/"port" for a
        /// server (its own ServerId; other items take their server's), "properties", "related" (ids)
        /// and "children".
        /// </summary>
        private Item ReadItem(JObject json, Item parent, ServerId serverId)
        {
            var kind = Kind.FromName((string)json["kind"] ?? "Server");
            var id = (Guid)json["id"];
            if (json["host"] != null)
            {
                serverId = new ServerId((string)json["type"] ?? ServerId.CorporateManagementServerType, (string)json["host"], (int?)json["port"] ?? 80, id);
            }
            var folderType = json["folderType"] != null ? (FolderType)Enum.Parse(typeof(FolderType), (string)json["folderType"]) : FolderType.No;
            var item = new Item(new FQID(serverId, parent?.FQID.ObjectId ?? Guid.Empty, id, folderType, kind), (string)json["name"])
            {
                Enabled = (bool?)json["enabled"] ?? true,
                parent = parent
            };
            if (json["properties"] is JObject properties)
            {
                foreach (var property in properties.Properties())
                {
                    item.Properties[property.Name] = (string)property.Value;
                }
            }
            foreach (var relatedId in json["related"] ?? new JArray())
            {
                item.related.Add((Guid)relatedId);
            }
            Add(item);
            jsonById[id] = json;
            foreach (var child in json["children"] ?? new JArray())
            {
                item.children.Add(ReadItem((JObject)child, item, serverId));
            }
            return item;
        }
    }
}
