/*
 * Decides whether the logged-on VMS user may use a Feature, and lists the features as security
 * actions. IsFeatureEnabled lets administrators through first. It then loads the role-setting
 * configuration and, when role settings are enabled or the feature is permanent, asks
 * SecurityAccess about the feature id on a fixed admin node kind. The admin flag and the
 * configuration are static and filled on first use, so all instances share them and they are not
 * refreshed afterward.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Util;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    [Localizable(false)]
    public class RolePermissionService : IRolePermissionService
    {
        private static readonly string AdminRootNodeKind = "6AD068B4-E959-4412-BF27-DCE6B3F7A670";
        private static RoleSettingConfiguration roleSettingConfiguration;
        /// <summary>
        /// Null until the first check by a logged-on user; after that the stored answer is reused.
        /// </summary>
        private static bool? isAdmin;

        /// <summary>
        /// Check if Feature is enabled for the currently logged in VMS user
        /// </summary>
        /// <param name="feature">Feature to check</param>
        /// <returns>TRUE if the user has access to the specified role, FALSE if they do not. By default it also returns false</returns>
        public bool IsFeatureEnabled(Feature feature)
        {
            try
            {
                // Without a logged-on application the check is logged and the feature is reported
                // as disabled.
                if (EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    if (!isAdmin.HasValue)
                    {
                        IUserConfigurationService userConfigurationService =
                            new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                        isAdmin = userConfigurationService.IsAdmin();
                    }

                    if (isAdmin.Value)
                        return true;

                    if (roleSettingConfiguration == null)
                        roleSettingConfiguration = new RoleSettingService().Load();

                    // Example: for a non-admin with role settings off, WebViewView returns true at
                    // once, while ManageMineNoSecurity still gets a real check because it is
                    // permanent.
                    if (roleSettingConfiguration.EnableRoleSettings || feature.IsPermanent)
                        return HasPermission(feature.Id);

                    // NO role settings configured, abort permission checking - feature enabled
                    return true;
                }

                Log.Error($"Role settings check failed (\"{feature.Text}\"). User not logged in.");
            }
            catch (MissingMethodException)
            {
                // This exception type reports the feature as enabled. Any other failure, including
                // one thrown from HasPermission, is tracked and reports the feature as disabled.
                return true;
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("IsFeatureEnabled Check Error ", e);
                return false;
            }

            return false;
        }

        public List<SecurityAction> GetSecurityActions(bool onlyPermanentActions)
        {
            List<SecurityAction> securityActions = new List<SecurityAction>();
            foreach (Feature feature in Features.GetPermanentFeatures())
                securityActions.Add(new SecurityAction(feature.Id, feature.Text));

            // Permanent actions come first, so true returns the three permanent ones and false
            // returns all sixteen.
            if (onlyPermanentActions)
                return securityActions;

            foreach (Feature feature in Features.GetFeatures())
                securityActions.Add(new SecurityAction(feature.Id, feature.Text));

            return securityActions;
        }

        private bool HasPermission(string featureId)
        {
            try
            {
                // The feature id is checked against the fixed admin root node kind rather than a
                // per-item id; only NotAuthorizedMIPException is read as a denial.
                SecurityAccess.CheckPermission(new Guid(AdminRootNodeKind), featureId);
                return true;
            }
            catch (NotAuthorizedMIPException e)
            {
                // Do nothing
            }

            return false;
        }
    }

    [DataContract]
    public class RoleSettingConfiguration
    {
        [DataMember] public bool EnableRoleSettings { get; set; }

        [DataMember] public bool WriteTest { get; set; }
    }

    [Localizable(false)]
    public class RoleSettingService : MilestoneObjectStoreService<RoleSettingConfiguration>
    {
        public RoleSettingService() : base(new Guid("3A95F639-CAF2-4F77-936E-85D4F9D2C7AA"), false, "RoleSetting")
        {
            DebugLogging = false;
        }
    }
}
