using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.OptimizerCommon.RoleSettings;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    /// <summary>
    /// One permission item per license plate list on the master site; a user sees a list when a
    /// role grants both actions on its item.
    /// </summary>
    [Localizable(false)]
    public class LpSitePermissionItemCollection : PermissionItemCollection
    {
        private static readonly Guid LpListPermissionKind = new Guid("5C1E8D2A-7B43-4F0E-9A61-2D8F3C7B9E14");

        public const string EditActionId = WriteActionId;

        public LpSitePermissionItemCollection() : base(
            EnvironmentManager.Instance.MasterSite.ServerId,
            Definitions.CameraAssistantPluginId,
            LpListPermissionKind,
            new List<SecurityAction>
            {
                new SecurityAction(EditActionId, "Edit"),
                new SecurityAction(ReadActionId, "Read")
            })
        {
        }
    }
}
