/*
 * Manages the configuration items of one item kind under one plugin, optionally under a parent
 * item, together with a fixed list of SecurityActions. GetItems, Add and Remove work through
 * Configuration.Instance. HasPermission finds an item by id and turns a NotAuthorizedMIPException
 * from SecurityAccess.CheckPermission into false.
 */
namespace Telvonex.OptimizerCommon.RoleSettings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VideoOS.Platform;
    using VideoOS.Platform.Admin;
    using VideoOS.Platform.Util;

    /// <summary>
    /// Allows instances of type Item to be retrieved and created based on a collection of SecurityActions.
    /// </summary>
    internal class PermissionItemCollection : IPermissionItemCollection
    {
        private readonly ServerId serverId;
        private readonly Guid pluginId;
        private readonly Item parentItem = null;

        public PermissionItemCollection(ServerId serverId, Guid pluginId, Guid itemKind, IEnumerable<SecurityAction> actions, Item parentItem = null)
        {
            this.serverId = serverId;
            this.pluginId = pluginId;
            this.ItemKind = itemKind;
            // ToList copies the actions, so later changes to the source sequence are not seen.
            this.Actions = actions.ToList();
            this.parentItem = parentItem;
        }

        public Guid ItemKind { get; }

        public IReadOnlyList<SecurityAction> Actions { get; }

        public IReadOnlyList<Item> GetItems()
        {
            return Configuration.Instance.GetItemConfigurations(this.pluginId, this.parentItem, this.ItemKind);
        }

        public bool HasPermission(Guid id, string actionId)
        {
            // An unknown id gives false, the same result as a denied action.
            Item item = Configuration.Instance.GetItemConfiguration(this.pluginId, this.ItemKind, id);
            if (item != null)
            {
                try
                {
                    SecurityAccess.CheckPermission(item, actionId);
                    return true;
                }
                catch (NotAuthorizedMIPException)
                {
                }
            }

            return false;
        }

        public Item Add(Guid id, string name)
        {
            // The parent object id is Guid.Empty when no parent item was given; the new item is
            // created as a non-folder.
            Item item = new Item(this.serverId, this.parentItem?.FQID.ObjectId ?? Guid.Empty, id, name, FolderType.No, this.ItemKind);
            Configuration.Instance.SaveItemConfiguration(this.pluginId, item);

            return item;
        }

        public void Remove(Guid id)
        {
            // Lookup here is by server, id and kind rather than through the plugin. Ids that are
            // not found are ignored.
            Item item = Configuration.Instance.GetItem(this.serverId, id, this.ItemKind);
            if (item != null)
            {
                Configuration.Instance.DeleteItemConfiguration(this.pluginId, item);
            }
        }
    }
}
