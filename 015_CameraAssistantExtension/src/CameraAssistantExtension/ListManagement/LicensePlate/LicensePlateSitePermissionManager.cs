/*
 * Exposes license plate site permission items to the admin tree. Both methods read from one
 * LpSitePermissionItemCollection: GetItems returns a list with an icon set on each item, and
 * GetItem matches an item by FQID.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Administration.ListManagement;
using Telvonex.OptimizerCommon.RoleSettings;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.ListManagement.LicensePlate
{
    public class LicensePlateSitePermissionManager : ItemManager
    {
        private readonly IPermissionItemCollection permissionItemCollection = new LpSitePermissionItemCollection();

        public override List<Item> GetItems(Item parentItem)
        {
            var items = permissionItemCollection.GetItems().ToList();
            items.ForEach(i => i.Icon = Telvonex.OptimizerCommon.Properties.Resources.Optimizer.ToBitmap());

            return items;
        }

        public override Item GetItem(FQID fqid)
        {
            var items = permissionItemCollection.GetItems();
            // Returns null when no item has an equal FQID.
            return items.FirstOrDefault(i => i.FQID.Equals(fqid));
        }
    }
}
