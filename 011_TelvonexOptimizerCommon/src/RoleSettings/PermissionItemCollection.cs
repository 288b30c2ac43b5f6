/*
 * Manages the plugin configuration items of one item kind, optionally below a parent item, and
 * checks permission actions on them. Item reads and writes go through Configuration.Instance.
 * Permission checks go through SecurityAccess.CheckPermission, which signals a denial by throwing.
 * HasPermission, TryAdd and TryRemove turn the denials recognized by
 * IsInsufficientPermissionException into a false result and rethrow every other exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Util;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    [Localizable(false)]
    public class PermissionItemCollection : IPermissionItemCollection
    {
        private readonly ServerId serverId;
        private readonly Guid pluginId;
        private readonly Item parentItem;

        /// <summary>
        /// Action ids shared by every collection; they equal the ids of the permanent features in
        /// Features.
        /// </summary>
        public const string WriteActionId = "GENERIC_WRITE";
        public const string ReadActionId = "GENERIC_READ";
        public const string ManageSecurityActionId = "ADMIN_SECURITY";

        public PermissionItemCollection(ServerId serverId, Guid pluginId, Guid itemKind,
            IEnumerable<SecurityAction> actions, Item parentItem = null)
        {
            this.serverId = serverId;
            this.pluginId = pluginId;
            ItemKind = itemKind;
            // Copied once into a list, so later changes to the passed sequence don't affect
            // Actions.
            Actions = actions.ToList();
            this.parentItem = parentItem;
        }

        public Guid ItemKind { get; }

        public IReadOnlyList<SecurityAction> Actions { get; }

        public IReadOnlyList<Item> GetItems()
        {
            return Configuration.Instance.GetItemConfigurations(pluginId, parentItem, ItemKind);
        }

        public bool HasPermission(Guid id, string actionId, string userSid = null)
        {
            try
            {
                // An id with no configured item of this kind gives false without any permission
                // check.
                Item item = Configuration.Instance.GetItemConfiguration(pluginId, ItemKind, id);
                if (item != null)
                {
                    if (userSid == null)
                        SecurityAccess.CheckPermission(item, actionId);
                    else
                        SecurityAccess.CheckPermission(item, actionId, userSid);

                    // CheckPermission returning without an exception means the action is allowed.
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (!IsInsufficientPermissionException(ex))
                {
                    throw;
                }
            }

            return false;
        }

        public Item Add(Guid id, string name)
        {
            // Items are created as non-folder entries whose parent is the parent item's object id,
            // or Guid.Empty when there is no parent.
            Item item = new Item(serverId, parentItem != null ? parentItem.FQID.ObjectId : Guid.Empty, id, name,
                FolderType.No, ItemKind);
            Configuration.Instance.SaveItemConfiguration(pluginId, item);
            return item;
        }

        public void Remove(Guid id)
        {
            // Looks the item up by server id rather than plugin id; an unknown id is silently
            // ignored.
            Item item = Configuration.Instance.GetItem(serverId, id, ItemKind);
            if (item != null)
            {
                Configuration.Instance.DeleteItemConfiguration(pluginId, item);
            }
        }

        public bool TryAdd(Guid id, string name)
        {
            try
            {
                Add(id, name);
                // True only when Add completes; a permission denial gives false and any other
                // failure propagates.
                return true;
            }
            catch (Exception ex)
            {
                if (!IsInsufficientPermissionException(ex))
                {
                    throw;
                }
            }
            return false;
        }

        public bool TryRemove(Guid id)
        {
            try
            {
                Remove(id);
                // Also true when no item with this id existed, because Remove then does nothing.
                return true;
            }
            catch (Exception ex)
            {
                if (!IsInsufficientPermissionException(ex))
                {
                    throw;
                }
            }

            return false;
        }

        /**
         * MilestoneException:
         * Session does not have sufficient permissions to complete the operation
         */
        private bool IsInsufficientPermissionException(Exception ex)
        {
            if (ex is NotAuthorizedMIPException)
                return true;
            // The inner exception is matched by simple type name only, so any type named
            // RestApiMIPException counts.
            if (ex is ArgumentMIPException)
            {
                // Not quite sure what's going on, but a more thorough MilestoneException than Argument is [sometimes] thrown as an inner
                if (ex.InnerException?.GetType().Name.ToString().Equals("RestApiMIPException") == true)
                    return true;
            }

            return false;
        }
    }
}
