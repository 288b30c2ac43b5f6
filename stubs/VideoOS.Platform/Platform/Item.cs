// Stand-in for the VMS SDK (VideoOS.*): an item of the site or of a plug-in (identity, name, properties, children). See the README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform
{
    [Serializable]
    public class Item
    {
        internal readonly List<Item> children = new List<Item>();
        internal readonly List<Guid> related = new List<Guid>();
        internal Item parent;

        public Item()
        {
        }

        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
        }

        public Item(ServerId serverId, Guid parentId, Guid id, string name, FolderType folderType, Guid kind)
            : this(new FQID(serverId, parentId, id, folderType, kind), name)
        {
        }

        public FQID FQID { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>The icon the Management Client shows for the item.</summary>
        public System.Drawing.Image Icon { get; set; }

        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        public HasChildren HasChildren => children.Count > 0 || (FQID != null && FQID.FolderType != FolderType.No) ? HasChildren.Yes : HasChildren.No;

        public virtual List<Item> GetChildren() => new List<Item>(children);

        public Item GetParent() => parent;

        /// <summary>The items the site file relates to this one (a camera's metadata, a metadata's camera).</summary>
        public List<Item> GetRelated()
        {
            var site = SiteFile.Current;
            var result = related.Select(id => site.Find(id, Guid.Empty)).Where(i => i != null).ToList();
            foreach (var item in site.AllItems)
            {
                if (item.related.Contains(FQID.ObjectId) && !result.Contains(item))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        public override string ToString() => Name;
    }
}
