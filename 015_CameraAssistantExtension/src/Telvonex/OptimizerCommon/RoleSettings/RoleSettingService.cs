/*
 * Stores RoleSettingConfiguration under a fixed item id through MilestoneObjectStoreService.
 * RolePermissionService creates one and loads it for every feature check.
 */
namespace Telvonex.OptimizerCommon.RoleSettings
{
    using Telvonex.OptimizerCommon.Persistence;
    using System;
    using System.ComponentModel;

    [Localizable(isLocalizable: false)]
    internal class RoleSettingService : MilestoneObjectStoreService<RoleSettingConfiguration>
    {
        public RoleSettingService()
            : base(new Guid("3A95F639-CAF2-4F77-936E-85D4F9D2C7AA"), false, "RoleSetting")
        {
            this.DebugLogging = false;
        }
    }
}
