/*
 * Binds PermissionItemCollection to the Secure Entry item kind on the master site, under the
 * plugin id Definitions.CameraAssistantPluginId and with no parent item. It adds a grant action to
 * the three generic actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.RoleSettings.SecureEntry
{
    public class SecureEntryPermissionItemCollection : PermissionItemCollection
    {
        [Localizable(false)]
        private static Guid secureEntryPermissionMIPKind = new Guid("1398A336-AC7A-4F58-B089-450D49C8E040");

        /// <summary>
        /// This is the action that SecureEntryPermissionItemManager.IsGranted checks.
        /// </summary>
        [Localizable(false)]
        public static readonly string GrantActionId = "SECURE_ENTRY_GRANT";

        /// <summary>
        /// Reads EnvironmentManager.Instance.MasterSite when the object is constructed, not later.
        /// </summary>
        public SecureEntryPermissionItemCollection() : base(
            EnvironmentManager.Instance.MasterSite.ServerId,
            Definitions.CameraAssistantPluginId,
            secureEntryPermissionMIPKind,
            new List<SecurityAction>
            {
                new SecurityAction(WriteActionId, Resources.SecureEntryPermissionWrite),
                new SecurityAction(ReadActionId, Resources.SecureEntryPermissionRead),
                new SecurityAction(ManageSecurityActionId, Resources.SecureEntryPermissionManageSecurity),
                new SecurityAction(GrantActionId, Resources.SecureEntryPermissionGrant)
            })
        {
        }
    }
}
