/*
 * A static catalogue of role features. GetFeatures returns the eleven optional features and
 * GetPermanentFeatures the three permanent ones, and each call builds a new list over the shared
 * Feature instances. RolePermissionService turns these into SecurityActions and checks permissions
 * by Id.
 */
namespace Telvonex.OptimizerCommon.RoleSettings
{
    using System.Collections.Generic;
    using System.ComponentModel;

    [Localizable(isLocalizable: false)]
    internal class Features
    {
        /// <summary>
        /// Each Id is the action id passed to the platform permission check, so changing it changes
        /// which stored permission is tested.
        /// </summary>
        public static readonly Feature OperatorControlsDynamicFeatures = new Feature("OPE_DYNAMIC", ResourcesCommon.RoleSettingDynamicCameraOperatorControls, false);
        public static readonly Feature OperatorControlsRemoteFocus = new Feature("OPE_REM_FOCUS", ResourcesCommon.RoleSettingRemoteFocus, false);
        public static readonly Feature OperatorControlsPtzCtrlFeatures = new Feature("OPE_PTZ_CTRL_FEATURES", ResourcesCommon.RoleSettingPtzOperatorControls, false);
        public static readonly Feature OperatorControlsTemperatureMeasurement = new Feature("OPE_TEMP_MEASURE", ResourcesCommon.RoleSettingTemperatureOperatorControl, false);
        public static readonly Feature OperatorControlsSpeakerControls = new Feature("OPE_SPEAKER_CTRL", ResourcesCommon.RoleSettingSpeakerOperatorControl, false);
        public static readonly Feature VisitorManagement = new Feature("VMA_GENERAL", ResourcesCommon.RoleSettingAccessVisitorManagement, false);
        public static readonly Feature VisitorManagementCallHistory = new Feature("VMA_CALL_HIST", ResourcesCommon.RoleSettingAccessCallHistory, false);
        public static readonly Feature SearchFeatures = new Feature("SEA_GENERAL", ResourcesCommon.RoleSettingExtendedSearchFunctions, false);
        public static readonly Feature DewarpingControl = new Feature("DEW_CTRL_PTZ", ResourcesCommon.RoleSettingControlDewarpingView, false);
        public static readonly Feature DewarpingEditHomePosition = new Feature("DEW_EDIT_HOME", ResourcesCommon.RoleSettingEditDewarpingViewHomePosition, false);
        public static readonly Feature WebViewView = new Feature("WEB_VIEW", ResourcesCommon.RoleSettingWebPage, false);

        // Permanent feature
        public static readonly Feature EditMineNoSecurity = new Feature("GENERIC_WRITE", ResourcesCommon.RoleSettingEdit, true);
        public static readonly Feature AccessMineNoSecurity = new Feature("GENERIC_READ", ResourcesCommon.RoleSettingAccessManagementClientTools, true);
        public static readonly Feature ManageMineNoSecurity = new Feature("ADMIN_SECURITY", ResourcesCommon.RoleSettingManageSecurity, true);

        /// <summary>
        /// This order sets the order of the optional SecurityActions, which follow the permanent
        /// ones. A new optional Feature field has to be added here too, or it is never listed or
        /// registered.
        /// </summary>
        public static List<Feature> GetFeatures()
        {
            List<Feature> features = new List<Feature>();
            features.Add(OperatorControlsDynamicFeatures);
            features.Add(OperatorControlsRemoteFocus);
            features.Add(OperatorControlsPtzCtrlFeatures);
            features.Add(OperatorControlsTemperatureMeasurement);
            features.Add(OperatorControlsSpeakerControls);
            features.Add(VisitorManagement);
            features.Add(VisitorManagementCallHistory);
            features.Add(SearchFeatures);
            features.Add(DewarpingControl);
            features.Add(DewarpingEditHomePosition);
            features.Add(WebViewView);
            return features;
        }

        /// <summary>
        /// GetSecurityActions lists these first and returns only these when asked for permanent
        /// actions only.
        /// </summary>
        public static List<Feature> GetPermanentFeatures()
        {
            List<Feature> features = new List<Feature>();
            features.Add(EditMineNoSecurity);
            features.Add(AccessMineNoSecurity);
            features.Add(ManageMineNoSecurity);
            return features;
        }
    }
}
