// Stand-in for the VMS SDK (VideoOS.*): the full identity of an item (server, parent, object, folder type, kind). See the README.
using System;
using System.Xml;

namespace VideoOS.Platform
{
    [Serializable]
    public class FQID
    {
        public FQID()
        {
        }

        public FQID(ServerId serverId, FolderType folderType, Guid kind)
        {
            ServerId = serverId;
            FolderType = folderType;
            Kind = kind;
        }

        public FQID(ServerId serverId, Guid parentId, Guid objectId, FolderType folderType, Guid kind)
        {
            ServerId = serverId;
            ParentId = parentId;
            ObjectId = objectId;
            FolderType = folderType;
            Kind = kind;
        }

        public FQID(ServerId serverId, Guid parentId, string objectIdString, FolderType folderType, Guid kind)
        {
            ServerId = serverId;
            ParentId = parentId;
            ObjectIdString = objectIdString;
            FolderType = folderType;
            Kind = kind;
        }

        /// <summary>Reads an FQID written by <see cref="ToXmlNode"/> (its OuterXml).</summary>
        public FQID(string xml) : this(LoadXml(xml))
        {
        }

        public FQID(XmlNode node)
        {
            Guid Read(string name) => Guid.TryParse(node[name]?.InnerText, out var g) ? g : Guid.Empty;
            var server = node["ServerId"];
            if (server != null)
            {
                int.TryParse(server["Port"]?.InnerText, out var port);
                ServerId = new ServerId(server["Type"]?.InnerText, server["Hostname"]?.InnerText, port, Read2(server, "Id"));
            }
            ParentId = Read("ParentId");
            ObjectId = Read("ObjectId");
            ObjectIdString = node["ObjectIdString"]?.InnerText;
            if (Enum.TryParse(node["FolderType"]?.InnerText, out FolderType folderType))
            {
                FolderType = folderType;
            }
            Kind = Read("Kind");
        }

        private static Guid Read2(XmlNode node, string name) => Guid.TryParse(node[name]?.InnerText, out var g) ? g : Guid.Empty;

        private static XmlNode LoadXml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        public ServerId ServerId { get; set; }
        public Guid ParentId { get; set; }
        public Guid ObjectId { get; set; }
        public string ObjectIdString { get; set; }
        public FolderType FolderType { get; set; }
        public Guid Kind { get; set; }

        /// <summary>True when kind, object id (or object id string) and parent match.</summary>
        public bool EqualGuids(FQID other)
        {
            return other != null && other.Kind == Kind && other.ObjectId == ObjectId && other.ParentId == ParentId
                   && string.Equals(other.ObjectIdString, ObjectIdString);
        }

        public XmlNode ToXmlNode()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("FQID");
            void Add(XmlElement parent, string name, string value)
            {
                var e = doc.CreateElement(name);
                e.InnerText = value ?? string.Empty;
                parent.AppendChild(e);
            }
            if (ServerId != null)
            {
                var server = doc.CreateElement("ServerId");
                Add(server, "Type", ServerId.ServerType);
                Add(server, "Hostname", ServerId.ServerHostname);
                Add(server, "Port", ServerId.Serverport.ToString());
                Add(server, "Id", ServerId.Id.ToString());
                root.AppendChild(server);
            }
            Add(root, "ParentId", ParentId.ToString());
            Add(root, "ObjectId", ObjectId.ToString());
            if (ObjectIdString != null)
            {
                Add(root, "ObjectIdString", ObjectIdString);
            }
            Add(root, "FolderType", FolderType.ToString());
            Add(root, "Kind", Kind.ToString());
            doc.AppendChild(root);
            return root;
        }

        public override bool Equals(object obj)
        {
            return obj is FQID other && EqualGuids(other) && Equals(other.ServerId?.Id, ServerId?.Id);
        }

        public override int GetHashCode() => ObjectId.GetHashCode() ^ Kind.GetHashCode();

        public override string ToString() => "FQID: Kind=" + Kind + ", ObjectId=" + (ObjectIdString ?? ObjectId.ToString()) + ", Server=" + ServerId;
    }
}
