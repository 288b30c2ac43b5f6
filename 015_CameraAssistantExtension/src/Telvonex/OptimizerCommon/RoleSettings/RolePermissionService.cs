/*
 * Decides whether the logged-on user may use a feature, and lists all features as SecurityActions
 * for registration. IsFeatureEnabled loads RoleSettingConfiguration through RoleSettingService on
 * each call. When role settings are disabled, only permanent features are checked and the rest are
 * allowed. Each check is made against one fixed admin root kind, with the feature Id as action id.
 */
namespace Telvonex.OptimizerCommon.RoleSettings
{
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.Tracking;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using VideoOS.Platform;
    using VideoOS.Platform.Admin;
    using VideoOS.Platform.Util;

    [Localizable(isLocalizable: false)]
    internal class RolePermissionService : IRolePermissionService
    {
        /// <summary>
        /// The single kind guid that every feature permission is checked against.
        /// </summary>
        private static readonly string AdminRootNodeKind = "6AD068B4-E959-4412-BF27-DCE6B3F7A670";

        public bool IsFeatureEnabled(Feature feature)
        {
            // Permission checks are not supported in Smart Client
            // Return true in case checked from Smart Client or else crashes occur

            try
            {
                if (EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    RoleSettingService roleSettingService = new RoleSettingService();
                    RoleSettingConfiguration config = roleSettingService.Load();

                    // Example: with EnableRoleSettings false, an optional feature such as WEB_VIEW
                    // returns true without any check, while GENERIC_READ, which is permanent, is
                    // still checked.
                    if (config.EnableRoleSettings || feature.IsPermanent)
                    {
                        return this.HasPermission(feature.Id);
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // No logged-on user means the feature is denied.
                    Log.Error($"Role settings check failed (\"{feature.Text}\"). User not logged in.");
                    return false;
                }
            }
            catch (MissingMethodException)
            {
                // This method is not supported in e.g. Smart Client.
                // Return true to prevent "Method not available in this environment" exceptions...
                return true;
            }
            catch (Exception ex)
            {
                // MissingMethodException is caught earlier, so it never reaches this branch.
                Tracker.Instance.TrackError("IsFeatureEnabled Check Error ", ex);
                // If something goes horribly wrong, like can't read setting file, return false
                return false;
            }
        }

        /// <summary>
        /// Permanent actions always come first. With onlyPermanentActions false the result has 14
        /// entries: 3 permanent followed by 11 optional.
        /// </summary>
        public List<SecurityAction> GetSecurityActions(bool onlyPermanentActions)
        {
            List<SecurityAction> allActions = new List<SecurityAction>();

            List<Feature> permanentFeatures = Features.GetPermanentFeatures();
            foreach (Feature feature in permanentFeatures)
            {
                allActions.Add(new SecurityAction(feature.Id, feature.Text));
            }

            if(onlyPermanentActions)
            {
                return allActions;
            }

            List<Feature> features = Features.GetFeatures();
            foreach (Feature feature in features)
            {
                allActions.Add(new SecurityAction(feature.Id, feature.Text));
            }

            return allActions;
        }

        private bool HasPermission(string featureId)
        {
            try
            {
                // A denial surfaces as NotAuthorizedMIPException. Other exceptions go up to
                // IsFeatureEnabled's general catch, which returns false.
                SecurityAccess.CheckPermission(
                    new Guid(RolePermissionService.AdminRootNodeKind),
                    featureId);
                return true;
            }
            catch (NotAuthorizedMIPException)
            {
                return false;
            }
        }
    }
}
