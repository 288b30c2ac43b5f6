// Stand-in for the VMS SDK (VideoOS.*): the base of one view item's manager: keeps its properties and makes
// its control. See the README.
using System.Collections.Generic;

namespace VideoOS.Platform.Client
{
    public abstract class ViewItemManager
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        protected ViewItemManager()
        {
        }

        protected ViewItemManager(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The view item the host shows this manager in; SaveProperties writes its properties.</summary>
        public Item ViewItemInstance { get; set; }

        public WindowInformation WindowInformation { get; set; }

        private FQID fqid;

        /// <summary>The view item's place: its ObjectIdString is the view item's index in the view's layout.</summary>
        public FQID FQID
        {
            get
            {
                if (fqid == null && ViewItemInstance != null && ViewItemInstance.Properties.TryGetValue("Index", out var index))
                {
                    fqid = new FQID(ViewItemInstance.FQID.ServerId, ViewItemInstance.FQID.ParentId, index, FolderType.No, Kind.View);
                }
                return fqid;
            }
            set { fqid = value; }
        }

        public string GetProperty(string key)
        {
            return properties.TryGetValue(key, out var value) ? value : null;
        }

        public void SetProperty(string key, string value)
        {
            properties[key] = value;
        }

        /// <summary>Loads the properties saved for the view item (the host calls it), then PropertiesLoaded.</summary>
        public void LoadProperties(Dictionary<string, string> saved)
        {
            properties.Clear();
            if (saved != null)
            {
                foreach (var pair in saved)
                {
                    properties[pair.Key] = pair.Value;
                }
            }
            PropertiesLoaded();
        }

        /// <summary>Keeps the properties with the view item (for the run).</summary>
        public void SaveProperties()
        {
            if (ViewItemInstance != null)
            {
                ViewItemInstance.Properties = new Dictionary<string, string>(properties);
            }
        }

        public virtual void PropertiesLoaded()
        {
        }

        public virtual ViewItemUserControl GenerateViewItemUserControl()
        {
            return null;
        }

        public virtual ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            return null;
        }
    }
}
