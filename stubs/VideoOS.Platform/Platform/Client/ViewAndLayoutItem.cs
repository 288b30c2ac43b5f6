// Stand-in for the VMS SDK (VideoOS.*): a view: its layout and the view items in it (each an Item holding the
// view item's properties). See the README.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VideoOS.Platform.Client
{
    public class ViewAndLayoutItem : Item
    {
        private readonly List<Item> viewItems = new List<Item>();

        public ViewAndLayoutItem()
        {
            FQID = new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.No, Kind.View);
        }

        public Rectangle[] Layout { get; set; } = new Rectangle[0];

        /// <summary>Puts a view item of the plug-in at the index; its properties start as given.</summary>
        public void InsertViewItemPlugin(int index, ViewItemPlugin viewItemPlugin, Dictionary<string, string> properties)
        {
            var item = new Item(new FQID(FQID.ServerId, FQID.ObjectId, Guid.NewGuid(), FolderType.No, Kind.Window), viewItemPlugin.Name)
            {
                Properties = new Dictionary<string, string>(properties ?? new Dictionary<string, string>())
            };
            item.Properties["ViewItemPluginId"] = viewItemPlugin.Id.ToString();
            ViewItemPlugins[item.FQID.ObjectId] = viewItemPlugin;
            viewItems.Insert(Math.Min(index, viewItems.Count), item);
            for (int i = 0; i < viewItems.Count; i++)
            {
                viewItems[i].Properties["Index"] = i.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            if (Layout.Length < viewItems.Count)
            {
                var layout = new Rectangle[viewItems.Count];
                for (int i = 0; i < layout.Length; i++)
                {
                    layout[i] = i < Layout.Length ? Layout[i] : new Rectangle(0, 1000 * i / layout.Length, 1000, 1000 / layout.Length);
                }
                Layout = layout;
            }
        }

        /// <summary>The plug-in of each inserted view item (by the view item's object id).</summary>
        public Dictionary<Guid, ViewItemPlugin> ViewItemPlugins { get; } = new Dictionary<Guid, ViewItemPlugin>();

        public override List<Item> GetChildren() => new List<Item>(viewItems);

        /// <summary>The id of the view item type (its plug-in) at a place of the layout.</summary>
        public Guid ViewItemId(int index)
        {
            return Guid.Parse(viewItems[index].Properties["ViewItemPluginId"]);
        }
    }
}
