/*
 * Exposes the Secure Entry permission items to the VMS as an ItemManager, backed by one
 * SecureEntryPermissionItemCollection created along with the manager. InitDefaultPermissions
 * creates the two fixed items. IsGranted checks the grant action on an item for the current user
 * or for a given user SID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.RoleSettings.SecureEntry
{
    public class SecureEntryPermissionItemManager : ItemManager
    {
        public static readonly Guid ConfigRWPermissionItemId = new Guid("431C5FD7-EA02-41CB-B035-E847E8721B57");
        public static readonly Guid CardholdersRWPermissionItemId = new Guid("514D43A9-328C-47B9-BD65-0D7ED58C2E1E");

        private readonly IPermissionItemCollection permissionItemCollection = new SecureEntryPermissionItemCollection();

        public Guid ItemKind => permissionItemCollection.ItemKind;

        public List<SecurityAction> SecurityActions => permissionItemCollection.Actions.ToList();

        public void InitDefaultPermissions()
        {
            // Both adds are attempted even if the first one fails; a failure that is not a
            // permission denial propagates out.
            bool configSuccess =
                permissionItemCollection.TryAdd(ConfigRWPermissionItemId, Resources.SecureEntryPermissionManageConfig);
            bool cardholdersSuccess = permissionItemCollection.TryAdd(CardholdersRWPermissionItemId,
                Resources.SecureEntryPermissionManageAccess);

            if (!configSuccess || !cardholdersSuccess)
                Log.Warn("Insufficient permissions to set up Secure Entry default permissions.");
        }

        public override List<Item> GetItems(Item parentItem)
        {
            // The parentItem argument is ignored; every item of the kind is returned.
            return permissionItemCollection.GetItems().ToList();
        }

        public override Item GetItem(FQID fqid)
        {
            // Fetches all items and searches them one by one for an equal FQID.
            return permissionItemCollection.GetItems().FirstOrDefault(i => i.FQID.Equals(fqid));
        }

        public bool IsGranted(Guid id, string userSid = null)
        {
            return permissionItemCollection.HasPermission(id,
                SecureEntryPermissionItemCollection.GrantActionId, userSid);
        }
    }
}
