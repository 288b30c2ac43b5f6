// Stand-in for the VMS SDK (VideoOS.*): the site's items (from the site file) and the plug-ins' stored item and
// option configurations (kept for the run; the site file's "storedItems" and shared "storedOptions" are there from the start). See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace VideoOS.Platform
{
    public class Configuration
    {
        /// <summary>The type of the map service the site registers (site file "services").</summary>
        public static readonly Guid MAPServiceId = new Guid("5d9a1a50-3f3c-4a43-9b8e-100000000001");

        private static readonly Configuration instance = new Configuration();
        private readonly object storeLock = new object();
        private readonly Dictionary<Guid, List<Item>> itemConfigurations = new Dictionary<Guid, List<Item>>();
        private readonly Dictionary<string, XmlNode> optionConfigurations = new Dictionary<string, XmlNode>();
        private SiteFile storedFromSite;

        public static Configuration Instance => instance;

        private static SiteFile Site => SiteFile.Current;

        /// <summary>The management server of the site.</summary>
        public FQID ServerFQID => Site.ManagementServer.FQID;

        public Item GetItem(FQID fqid)
        {
            if (fqid == null)
            {
                return null;
            }
            if (fqid.ObjectId == Site.ManagementServer.FQID.ObjectId)
            {
                return Site.ManagementServer;
            }
            return Site.Find(fqid.ObjectId, fqid.Kind) ?? FindStored(fqid.Kind, fqid.ObjectId);
        }

        public Item GetItem(Guid id, Guid kind)
        {
            return Site.Find(id, kind) ?? FindStored(kind, id);
        }

        public Item GetItem(ServerId serverId, Guid id, Guid kind)
        {
            return GetItem(id, kind);
        }

        /// <summary>The top of the site: the management server with the other servers below it.</summary>
        public List<Item> GetItems()
        {
            return new List<Item> { Site.ManagementServer };
        }

        public List<Item> GetItems(ItemHierarchy hierarchy)
        {
            return GetItems();
        }

        public void GetItemsAsync(Action<List<Item>, object> handler, object callerReference, object filter)
        {
            ThreadPool.QueueUserWorkItem(_ => handler(GetItems(), callerReference));
        }

        /// <summary>Every item of a kind in the site (servers: the management server first).</summary>
        public List<Item> GetItemsByKind(Guid kind)
        {
            var result = Site.AllItems.Where(i => i.FQID.Kind == kind && i != Site.ManagementServer).ToList();
            if (kind == Kind.Server)
            {
                result.Insert(0, Site.ManagementServer);
            }
            lock (storeLock)
            {
                LoadStoredFromSite();
                result.AddRange(itemConfigurations.Values.SelectMany(l => l).Where(i => i.FQID.Kind == kind));
            }
            return result;
        }

        public List<ServiceURIInfo> GetRegisteredServiceUriInfo(Guid serviceType, ServerId serverId)
        {
            return (Site.Json["services"] ?? new JArray())
                .Where(s => (Guid)s["type"] == serviceType)
                .Select(s => new ServiceURIInfo { Type = (Guid)s["type"], Name = (string)s["name"], UriArray = s["uris"].Select(u => (string)u).ToArray() })
                .ToList();
        }

        public Item GetItemConfiguration(Guid pluginId, Guid kind, Guid id)
        {
            lock (storeLock)
            {
                var item = Stored(pluginId).FirstOrDefault(i => i.FQID.Kind == kind && i.FQID.ObjectId == id);
                return item == null ? null : Copy(item);
            }
        }

        /// <summary>The stored items of a plug-in of one kind below a parent (null: the top ones).</summary>
        public List<Item> GetItemConfigurations(Guid pluginId, Item parentItem, Guid kind)
        {
            var parentId = parentItem?.FQID.ObjectId ?? Guid.Empty;
            lock (storeLock)
            {
                return Stored(pluginId).Where(i => i.FQID.Kind == kind && i.FQID.ParentId == parentId).Select(Copy).ToList();
            }
        }

        public List<Item> GetItemConfigurations(Guid pluginId, Guid kind)
        {
            lock (storeLock)
            {
                return Stored(pluginId).Where(i => i.FQID.Kind == kind).Select(Copy).ToList();
            }
        }

        /// <summary>Stores (adds or replaces) an item of a plug-in; it is kept for the run.</summary>
        public void SaveItemConfiguration(Guid pluginId, Item item)
        {
            lock (storeLock)
            {
                var items = Stored(pluginId);
                items.RemoveAll(i => i.FQID.Kind == item.FQID.Kind && i.FQID.ObjectId == item.FQID.ObjectId);
                items.Add(Copy(item));
            }
        }

        public void DeleteItemConfiguration(Guid pluginId, Item item)
        {
            lock (storeLock)
            {
                Stored(pluginId).RemoveAll(i => i.FQID.Kind == item.FQID.Kind && i.FQID.ObjectId == item.FQID.ObjectId);
            }
        }

        /// <summary>The options stored under an id, shared or private to the user; null when none.</summary>
        public XmlNode GetOptionsConfiguration(Guid id, bool userPrivate)
        {
            lock (storeLock)
            {
                LoadStoredFromSite();
                return optionConfigurations.TryGetValue(OptionsKey(id, userPrivate), out var node) ? node.CloneNode(true) : null;
            }
        }

        public void SaveOptionsConfiguration(Guid id, bool userPrivate, XmlNode node)
        {
            lock (storeLock)
            {
                LoadStoredFromSite();
                optionConfigurations[OptionsKey(id, userPrivate)] = node?.CloneNode(true);
            }
        }

        /// <summary>The site and the stores live in this process, so there is nothing to fetch again.</summary>
        public void RefreshConfiguration(Guid kind)
        {
        }

        private static string OptionsKey(Guid id, bool userPrivate)
        {
            return id + (userPrivate ? "/" + (string)Site.LogonUser?["name"] : string.Empty);
        }

        /// <summary>What the VMS had saved before this run: the site file's "storedItems" (plugin, kind, id, name, properties) and "storedOptions", once per site.</summary>
        private void LoadStoredFromSite()
        {
            if (storedFromSite == Site)
            {
                return;
            }
            storedFromSite = Site;
            foreach (var entry in Site.Json["storedItems"] ?? new JArray())
            {
                var stored = Stored((Guid)entry["plugin"]);
                var fqid = new FQID(Site.ManagementServer.FQID.ServerId, Guid.Empty, (Guid)entry["id"], FolderType.No, (Guid)entry["kind"]);
                stored.RemoveAll(i => i.FQID.Kind == fqid.Kind && i.FQID.ObjectId == fqid.ObjectId);
                stored.Add(new Item(fqid, (string)entry["name"]) { Properties = ((JObject)entry["properties"] ?? new JObject()).Properties().ToDictionary(p => p.Name, p => (string)p.Value) });
            }
            // The shared options saved before (id, xml), e.g. the search agents' settings.
            foreach (var entry in Site.Json["storedOptions"] ?? new JArray())
            {
                var document = new XmlDocument();
                document.LoadXml((string)entry["xml"]);
                optionConfigurations[OptionsKey((Guid)entry["id"], false)] = document.DocumentElement;
            }
        }

        private List<Item> Stored(Guid pluginId)
        {
            LoadStoredFromSite();
            if (!itemConfigurations.TryGetValue(pluginId, out var items))
            {
                items = new List<Item>();
                itemConfigurations[pluginId] = items;
            }
            return items;
        }

        private Item FindStored(Guid kind, Guid id)
        {
            lock (storeLock)
            {
                LoadStoredFromSite();
                return itemConfigurations.Values.SelectMany(l => l).FirstOrDefault(i => i.FQID.ObjectId == id && (kind == Guid.Empty || i.FQID.Kind == kind));
            }
        }

        private static Item Copy(Item item)
        {
            return new Item(item.FQID, item.Name) { Enabled = item.Enabled, Properties = new Dictionary<string, string>(item.Properties ?? new Dictionary<string, string>()) };
        }
    }
}
