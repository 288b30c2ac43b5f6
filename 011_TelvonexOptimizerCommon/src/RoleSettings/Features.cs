/*
 * Central list of the role-setting features. Each static field pairs a permission id with its
 * localized display text and a permanent flag. GetFeatures returns the thirteen optional features
 * and GetPermanentFeatures the three permanent ones. Each call builds a new list over the same
 * shared Feature instances. RolePermissionService turns both lists into security actions and
 * checks their ids through SecurityAccess.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Properties;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// Marks the literal strings in this class, such as the ids, as not for translation; only the
    /// resource texts are localized.
    /// </summary>
    [Localizable(false)]
    public class Features
    {
        /// <summary>
        /// The id string is the key passed to the permission check, so renaming it changes which
        /// stored permission applies.
        /// </summary>
        public static readonly Feature OperatorControlsDynamicFeatures =
            new Feature("OPE_DYNAMIC", Resources.RoleSettingDynamicCameraOperatorControls, false);

        public static readonly Feature OperatorControlsRemoteFocus =
            new Feature("OPE_REM_FOCUS", Resources.RoleSettingRemoteFocus, false);

        public static readonly Feature OperatorControlsPtzCtrlFeatures =
            new Feature("OPE_PTZ_CTRL_FEATURES", Resources.RoleSettingPtzOperatorControls,
                false);

        public static readonly Feature OperatorControlsTemperatureMeasurement =
            new Feature("OPE_TEMP_MEASURE", Resources.RoleSettingTemperatureOperatorControl,
                false);

        public static readonly Feature OperatorControlsSpeakerControls =
            new Feature("OPE_SPEAKER_CTRL", Resources.RoleSettingSpeakerOperatorControl, false);

        public static readonly Feature VisitorManagement =
            new Feature("VMA_GENERAL", Resources.RoleSettingAccessVisitorManagement, false);

        public static readonly Feature VisitorManagementCallHistory =
            new Feature("VMA_CALL_HIST", Resources.RoleSettingAccessCallHistory, false);

        public static readonly Feature SearchFeatures =
            new Feature("SEA_GENERAL", Resources.RoleSettingExtendedSearchFunctions, false);

        public static readonly Feature DewarpingControl =
            new Feature("DEW_CTRL_PTZ", Resources.RoleSettingControlDewarpingView, false);

        public static readonly Feature DewarpingEditHomePosition =
            new Feature("DEW_EDIT_HOME", Resources.RoleSettingEditDewarpingViewHomePosition, false);

        public static readonly Feature WebViewView =
            new Feature("WEB_VIEW", Resources.RoleSettingWebPage, false);

        public static readonly Feature InsightsDashboard =
            new Feature("SEA_INSIGHTS", Resources.RoleSettingAccessInsights, false);

        public static readonly Feature LpCameras =
            new Feature("SEA_LP_CAMERAS", Resources.RoleSettingLpCameras, false);

        /// <summary>
        /// The three permanent ids equal the generic write, read and manage-security action ids in
        /// PermissionItemCollection. RolePermissionService checks permanent features even when role
        /// settings are turned off.
        /// </summary>
        public static readonly Feature EditMineNoSecurity =
            new Feature("GENERIC_WRITE", Resources.RoleSettingEdit, true);

        public static readonly Feature AccessMineNoSecurity =
            new Feature("GENERIC_READ", Resources.RoleSettingAccessManagementClientTools, true);

        public static readonly Feature ManageMineNoSecurity =
            new Feature("ADMIN_SECURITY", Resources.RoleSettingManageSecurity, true);

        /// <summary>
        /// A new optional feature field must also be listed here, or GetSecurityActions won't offer
        /// it.
        /// </summary>
        public static List<Feature> GetFeatures()
        {
            return new List<Feature>
            {
                OperatorControlsDynamicFeatures,
                OperatorControlsRemoteFocus,
                OperatorControlsPtzCtrlFeatures,
                OperatorControlsTemperatureMeasurement,
                OperatorControlsSpeakerControls,
                VisitorManagement,
                VisitorManagementCallHistory,
                SearchFeatures,
                DewarpingControl,
                DewarpingEditHomePosition,
                WebViewView,
                InsightsDashboard,
                LpCameras
            };
        }

        /// <summary>
        /// This order sets the order of the first three security actions returned by
        /// GetSecurityActions.
        /// </summary>
        public static List<Feature> GetPermanentFeatures()
        {
            return new List<Feature>
            {
                EditMineNoSecurity,
                AccessMineNoSecurity,
                ManageMineNoSecurity
            };
        }
    }
}
