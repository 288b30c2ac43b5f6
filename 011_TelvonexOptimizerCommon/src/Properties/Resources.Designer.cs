namespace Telvonex.OptimizerCommon.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telvonex.OptimizerCommon.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The audio manager driver reported an error: {0}.
        /// </summary>
        public static string AampDriverError {
            get {
                return ResourceManager.GetString("AampDriverError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The audio manager driver answered with HTTP status {0}.
        /// </summary>
        public static string AampDriverErrorHttpCode {
            get {
                return ResourceManager.GetString("AampDriverErrorHttpCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aamp driver error http code503.
        /// </summary>
        public static string AampDriverErrorHttpCode503 {
            get {
                return ResourceManager.GetString("AampDriverErrorHttpCode503", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aamp hardware error.
        /// </summary>
        public static string AampHardwareError {
            get {
                return ResourceManager.GetString("AampHardwareError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The audio manager server answered with HTTP status {0}.
        /// </summary>
        public static string AampServerErrorHttpCode {
            get {
                return ResourceManager.GetString("AampServerErrorHttpCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aamp server not available.
        /// </summary>
        public static string AampServerNotAvailable {
            get {
                return ResourceManager.GetString("AampServerNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro destinations.
        /// </summary>
        public static string AudioProDestinations {
            get {
                return ResourceManager.GetString("AudioProDestinations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro error connection description.
        /// </summary>
        public static string AudioProErrorConnectionDescription {
            get {
                return ResourceManager.GetString("AudioProErrorConnectionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro error connection title.
        /// </summary>
        public static string AudioProErrorConnectionTitle {
            get {
                return ResourceManager.GetString("AudioProErrorConnectionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro error incompatible server version description.
        /// </summary>
        public static string AudioProErrorIncompatibleServerVersionDescription {
            get {
                return ResourceManager.GetString("AudioProErrorIncompatibleServerVersionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro error not configured description.
        /// </summary>
        public static string AudioProErrorNotConfiguredDescription {
            get {
                return ResourceManager.GetString("AudioProErrorNotConfiguredDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro error not configured title.
        /// </summary>
        public static string AudioProErrorNotConfiguredTitle {
            get {
                return ResourceManager.GetString("AudioProErrorNotConfiguredTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro error web browser title.
        /// </summary>
        public static string AudioProErrorWebBrowserTitle {
            get {
                return ResourceManager.GetString("AudioProErrorWebBrowserTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro incompatible server version details.
        /// </summary>
        public static string AudioProIncompatibleServerVersionDetails {
            get {
                return ResourceManager.GetString("AudioProIncompatibleServerVersionDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro server edit server btn.
        /// </summary>
        public static string AudioProServerEditServerBtn {
            get {
                return ResourceManager.GetString("AudioProServerEditServerBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro server remove prompt description.
        /// </summary>
        public static string AudioProServerRemovePromptDescription {
            get {
                return ResourceManager.GetString("AudioProServerRemovePromptDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro server remove prompt title.
        /// </summary>
        public static string AudioProServerRemovePromptTitle {
            get {
                return ResourceManager.GetString("AudioProServerRemovePromptTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio pro zones.
        /// </summary>
        public static string AudioProZones {
            get {
                return ResourceManager.GetString("AudioProZones", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio transmit error.
        /// </summary>
        public static string AudioTransmitError {
            get {
                return ResourceManager.GetString("AudioTransmitError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connect.
        /// </summary>
        public static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error default description.
        /// </summary>
        public static string ErrorDefaultDescription {
            get {
                return ResourceManager.GetString("ErrorDefaultDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error default title.
        /// </summary>
        public static string ErrorDefaultTitle {
            get {
                return ResourceManager.GetString("ErrorDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Metadata configuration loading error.
        /// </summary>
        public static string MetadataConfigurationLoadingError {
            get {
                return ResourceManager.GetString("MetadataConfigurationLoadingError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Metadata configuration loading no devices.
        /// </summary>
        public static string MetadataConfigurationLoadingNoDevices {
            get {
                return ResourceManager.GetString("MetadataConfigurationLoadingNoDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Metadata configuration loading text.
        /// </summary>
        public static string MetadataConfigurationLoadingText {
            get {
                return ResourceManager.GetString("MetadataConfigurationLoadingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum.
        /// </summary>
        public static string MinimumStepSizeLable {
            get {
                return ResourceManager.GetString("MinimumStepSizeLable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi select list deselect all.
        /// </summary>
        public static string MultiSelectListDeselectAll {
            get {
                return ResourceManager.GetString("MultiSelectListDeselectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi select list deselect visible.
        /// </summary>
        public static string MultiSelectListDeselectVisible {
            get {
                return ResourceManager.GetString("MultiSelectListDeselectVisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi select list select all.
        /// </summary>
        public static string MultiSelectListSelectAll {
            get {
                return ResourceManager.GetString("MultiSelectListSelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi select list select visible.
        /// </summary>
        public static string MultiSelectListSelectVisible {
            get {
                return ResourceManager.GetString("MultiSelectListSelectVisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recording server not available.
        /// </summary>
        public static string RecordingServerNotAvailable {
            get {
                return ResourceManager.GetString("RecordingServerNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report camera field.
        /// </summary>
        public static string ReportCameraField {
            get {
                return ResourceManager.GetString("ReportCameraField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report create.
        /// </summary>
        public static string ReportCreate {
            get {
                return ResourceManager.GetString("ReportCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report created by field.
        /// </summary>
        public static string ReportCreatedByField {
            get {
                return ResourceManager.GetString("ReportCreatedByField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report creation time field.
        /// </summary>
        public static string ReportCreationTimeField {
            get {
                return ResourceManager.GetString("ReportCreationTimeField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report file root name.
        /// </summary>
        public static string ReportFileRootName {
            get {
                return ResourceManager.GetString("ReportFileRootName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report next.
        /// </summary>
        public static string ReportNext {
            get {
                return ResourceManager.GetString("ReportNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report notes field.
        /// </summary>
        public static string ReportNotesField {
            get {
                return ResourceManager.GetString("ReportNotesField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report number of items in report field.
        /// </summary>
        public static string ReportNumberOfItemsInReportField {
            get {
                return ResourceManager.GetString("ReportNumberOfItemsInReportField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report produced by field.
        /// </summary>
        public static string ReportProducedByField {
            get {
                return ResourceManager.GetString("ReportProducedByField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The search item could not be loaded: {0}.
        /// </summary>
        public static string ReportSearchItemLoadError {
            get {
                return ResourceManager.GetString("ReportSearchItemLoadError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report time field.
        /// </summary>
        public static string ReportTimeField {
            get {
                return ResourceManager.GetString("ReportTimeField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting access call history.
        /// </summary>
        public static string RoleSettingAccessCallHistory {
            get {
                return ResourceManager.GetString("RoleSettingAccessCallHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting access insights.
        /// </summary>
        public static string RoleSettingAccessInsights {
            get {
                return ResourceManager.GetString("RoleSettingAccessInsights", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting access management client tools.
        /// </summary>
        public static string RoleSettingAccessManagementClientTools {
            get {
                return ResourceManager.GetString("RoleSettingAccessManagementClientTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting access visitor management.
        /// </summary>
        public static string RoleSettingAccessVisitorManagement {
            get {
                return ResourceManager.GetString("RoleSettingAccessVisitorManagement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting control dewarping view.
        /// </summary>
        public static string RoleSettingControlDewarpingView {
            get {
                return ResourceManager.GetString("RoleSettingControlDewarpingView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting dynamic camera operator controls.
        /// </summary>
        public static string RoleSettingDynamicCameraOperatorControls {
            get {
                return ResourceManager.GetString("RoleSettingDynamicCameraOperatorControls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting edit.
        /// </summary>
        public static string RoleSettingEdit {
            get {
                return ResourceManager.GetString("RoleSettingEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting edit dewarping view home position.
        /// </summary>
        public static string RoleSettingEditDewarpingViewHomePosition {
            get {
                return ResourceManager.GetString("RoleSettingEditDewarpingViewHomePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting extended search functions.
        /// </summary>
        public static string RoleSettingExtendedSearchFunctions {
            get {
                return ResourceManager.GetString("RoleSettingExtendedSearchFunctions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting lp cameras.
        /// </summary>
        public static string RoleSettingLpCameras {
            get {
                return ResourceManager.GetString("RoleSettingLpCameras", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting manage security.
        /// </summary>
        public static string RoleSettingManageSecurity {
            get {
                return ResourceManager.GetString("RoleSettingManageSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting ptz operator controls.
        /// </summary>
        public static string RoleSettingPtzOperatorControls {
            get {
                return ResourceManager.GetString("RoleSettingPtzOperatorControls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting remote focus.
        /// </summary>
        public static string RoleSettingRemoteFocus {
            get {
                return ResourceManager.GetString("RoleSettingRemoteFocus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting speaker operator control.
        /// </summary>
        public static string RoleSettingSpeakerOperatorControl {
            get {
                return ResourceManager.GetString("RoleSettingSpeakerOperatorControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting temperature operator control.
        /// </summary>
        public static string RoleSettingTemperatureOperatorControl {
            get {
                return ResourceManager.GetString("RoleSettingTemperatureOperatorControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role setting web page.
        /// </summary>
        public static string RoleSettingWebPage {
            get {
                return ResourceManager.GetString("RoleSettingWebPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search report default title.
        /// </summary>
        public static string SearchReportDefaultTitle {
            get {
                return ResourceManager.GetString("SearchReportDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure entry permission grant.
        /// </summary>
        public static string SecureEntryPermissionGrant {
            get {
                return ResourceManager.GetString("SecureEntryPermissionGrant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure entry permission manage access.
        /// </summary>
        public static string SecureEntryPermissionManageAccess {
            get {
                return ResourceManager.GetString("SecureEntryPermissionManageAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure entry permission manage config.
        /// </summary>
        public static string SecureEntryPermissionManageConfig {
            get {
                return ResourceManager.GetString("SecureEntryPermissionManageConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure entry permission manage security.
        /// </summary>
        public static string SecureEntryPermissionManageSecurity {
            get {
                return ResourceManager.GetString("SecureEntryPermissionManageSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure entry permission read.
        /// </summary>
        public static string SecureEntryPermissionRead {
            get {
                return ResourceManager.GetString("SecureEntryPermissionRead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Secure entry permission write.
        /// </summary>
        public static string SecureEntryPermissionWrite {
            get {
                return ResourceManager.GetString("SecureEntryPermissionWrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker access denied.
        /// </summary>
        public static string SpeakerAccessDenied {
            get {
                return ResourceManager.GetString("SpeakerAccessDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker play clip error.
        /// </summary>
        public static string SpeakerPlayClipError {
            get {
                return ResourceManager.GetString("SpeakerPlayClipError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin hide paging options.
        /// </summary>
        public static string SpeakerPlugin_HidePagingOptions {
            get {
                return ResourceManager.GetString("SpeakerPlugin_HidePagingOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin hide play audio clip controls.
        /// </summary>
        public static string SpeakerPlugin_HidePlayAudioClipControls {
            get {
                return ResourceManager.GetString("SpeakerPlugin_HidePlayAudioClipControls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin hide push to talk controls.
        /// </summary>
        public static string SpeakerPlugin_HidePushToTalkControls {
            get {
                return ResourceManager.GetString("SpeakerPlugin_HidePushToTalkControls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin play audio clip file browse.
        /// </summary>
        public static string SpeakerPlugin_PlayAudioClipFile_Browse {
            get {
                return ResourceManager.GetString("SpeakerPlugin_PlayAudioClipFile_Browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin play audio clip file default text.
        /// </summary>
        public static string SpeakerPlugin_PlayAudioClipFile_DefaultText {
            get {
                return ResourceManager.GetString("SpeakerPlugin_PlayAudioClipFile_DefaultText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin priority.
        /// </summary>
        public static string SpeakerPlugin_Priority {
            get {
                return ResourceManager.GetString("SpeakerPlugin_Priority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin show paging options.
        /// </summary>
        public static string SpeakerPlugin_ShowPagingOptions {
            get {
                return ResourceManager.GetString("SpeakerPlugin_ShowPagingOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin show play audio clip controls.
        /// </summary>
        public static string SpeakerPlugin_ShowPlayAudioClipControls {
            get {
                return ResourceManager.GetString("SpeakerPlugin_ShowPlayAudioClipControls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin show push to talk controls.
        /// </summary>
        public static string SpeakerPlugin_ShowPushToTalkControls {
            get {
                return ResourceManager.GetString("SpeakerPlugin_ShowPushToTalkControls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speaker plugin talk text.
        /// </summary>
        public static string SpeakerPlugin_TalkText {
            get {
                return ResourceManager.GetString("SpeakerPlugin_TalkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item {0} of {1}.
        /// </summary>
        public static string VideoSearchItemHeaderText {
            get {
                return ResourceManager.GetString("VideoSearchItemHeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web browser relaunch error.
        /// </summary>
        public static string WebBrowserRelaunchError {
            get {
                return ResourceManager.GetString("WebBrowserRelaunchError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zip archives.
        /// </summary>
        public static string ZipArchives {
            get {
                return ResourceManager.GetString("ZipArchives", resourceCulture);
            }
        }
        
        public static System.Drawing.Icon Optimizer {
            get {
                object obj = ResourceManager.GetObject("Optimizer", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Optimizer_16x16 {
            get {
                object obj = ResourceManager.GetObject("Optimizer_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Optimizer_32x32 {
            get {
                object obj = ResourceManager.GetObject("Optimizer_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    
        /// <summary>
        ///   Looks up a localized string similar to Red.
        /// </summary>
        public static string ColorRed {
            get {
                return ResourceManager.GetString("ColorRed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Green.
        /// </summary>
        public static string ColorGreen {
            get {
                return ResourceManager.GetString("ColorGreen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blue.
        /// </summary>
        public static string ColorBlue {
            get {
                return ResourceManager.GetString("ColorBlue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yellow.
        /// </summary>
        public static string ColorYellow {
            get {
                return ResourceManager.GetString("ColorYellow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to White.
        /// </summary>
        public static string ColorWhite {
            get {
                return ResourceManager.GetString("ColorWhite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gray.
        /// </summary>
        public static string ColorGray {
            get {
                return ResourceManager.GetString("ColorGray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Black.
        /// </summary>
        public static string ColorBlack {
            get {
                return ResourceManager.GetString("ColorBlack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Beige.
        /// </summary>
        public static string ColorBeige {
            get {
                return ResourceManager.GetString("ColorBeige", resourceCulture);
            }
        }
    }
}
