namespace Telvonex.OptimizerCommon {
    using System;
    using System.Linq;
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("T4", "1.0.0.0")]
    internal class ResourcesCommon {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Reflection.Assembly currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    System.Collections.Generic.IEnumerable<string> resourceContainingAssemblyNames = currentAssembly
                        .GetManifestResourceNames()
                        .Where(r => r.Contains("OptimizerCommon.ResourcesCommon"));
                    string resourceName = resourceContainingAssemblyNames.First().Replace(".resources", string.Empty);
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(resourceName, currentAssembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ActionNdsDescription {
            get {
                return ResourceManager.GetString("ActionNdsDescription", resourceCulture);
            }
        }
        
        public static string ModuleTypeEventServerPlugin {
            get {
                return ResourceManager.GetString("ModuleTypeEventServerPlugin", resourceCulture);
            }
        }
        
        public static string VideoSearchItemHeaderText {
            get {
                return ResourceManager.GetString("VideoSearchItemHeaderText", resourceCulture);
            }
        }
        
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        public static string RoleSettingDynamicCameraOperatorControls {
            get {
                return ResourceManager.GetString("RoleSettingDynamicCameraOperatorControls", resourceCulture);
            }
        }
        
        public static string ActionElementNameRadar {
            get {
                return ResourceManager.GetString("ActionElementNameRadar", resourceCulture);
            }
        }
        
        public static string RoleSettingWebPage {
            get {
                return ResourceManager.GetString("RoleSettingWebPage", resourceCulture);
            }
        }
        
        public static string ModuleTypeClientPlugins {
            get {
                return ResourceManager.GetString("ModuleTypeClientPlugins", resourceCulture);
            }
        }
        
        public static string RoleSettingEditDewarpingViewHomePosition {
            get {
                return ResourceManager.GetString("RoleSettingEditDewarpingViewHomePosition", resourceCulture);
            }
        }
        
        public static string ColorRed {
            get {
                return ResourceManager.GetString("ColorRed", resourceCulture);
            }
        }
        
        public static string ClassTypeOther {
            get {
                return ResourceManager.GetString("ClassTypeOther", resourceCulture);
            }
        }
        
        public static string ActionNdsName {
            get {
                return ResourceManager.GetString("ActionNdsName", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string ReportProducedByField {
            get {
                return ResourceManager.GetString("ReportProducedByField", resourceCulture);
            }
        }
        
        public static string VehicleTypeCar {
            get {
                return ResourceManager.GetString("VehicleTypeCar", resourceCulture);
            }
        }
        
        public static string ReportTimeField {
            get {
                return ResourceManager.GetString("ReportTimeField", resourceCulture);
            }
        }
        
        public static string ModuleTypeBodyWornExtension {
            get {
                return ResourceManager.GetString("ModuleTypeBodyWornExtension", resourceCulture);
            }
        }
        
        public static string ActionRadarTemplate {
            get {
                return ResourceManager.GetString("ActionRadarTemplate", resourceCulture);
            }
        }
        
        public static string ReportNotesField {
            get {
                return ResourceManager.GetString("ReportNotesField", resourceCulture);
            }
        }
        
        public static string CancelLabel {
            get {
                return ResourceManager.GetString("CancelLabel", resourceCulture);
            }
        }
        
        public static string ReportCreate {
            get {
                return ResourceManager.GetString("ReportCreate", resourceCulture);
            }
        }
        
        public static string VehicleTypeBus {
            get {
                return ResourceManager.GetString("VehicleTypeBus", resourceCulture);
            }
        }
        
        public static string ReportNumberOfItemsInReportField {
            get {
                return ResourceManager.GetString("ReportNumberOfItemsInReportField", resourceCulture);
            }
        }
        
        public static string ColorGray {
            get {
                return ResourceManager.GetString("ColorGray", resourceCulture);
            }
        }
        
        public static string NextLabel {
            get {
                return ResourceManager.GetString("NextLabel", resourceCulture);
            }
        }
        
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        public static string ActionOscName {
            get {
                return ResourceManager.GetString("ActionOscName", resourceCulture);
            }
        }
        
        public static string ColorYellow {
            get {
                return ResourceManager.GetString("ColorYellow", resourceCulture);
            }
        }
        
        public static string ActionOscDescription {
            get {
                return ResourceManager.GetString("ActionOscDescription", resourceCulture);
            }
        }
        
        public static string ActionOscTemplate {
            get {
                return ResourceManager.GetString("ActionOscTemplate", resourceCulture);
            }
        }
        
        public static string ClassTypeAnimal {
            get {
                return ResourceManager.GetString("ClassTypeAnimal", resourceCulture);
            }
        }
        
        public static string DoneLabel {
            get {
                return ResourceManager.GetString("DoneLabel", resourceCulture);
            }
        }
        
        public static string ActionRadarName {
            get {
                return ResourceManager.GetString("ActionRadarName", resourceCulture);
            }
        }
        
        public static string ReportNext {
            get {
                return ResourceManager.GetString("ReportNext", resourceCulture);
            }
        }
        
        public static string ColorBeige {
            get {
                return ResourceManager.GetString("ColorBeige", resourceCulture);
            }
        }
        
        public static string ActionAudioClipTemplate {
            get {
                return ResourceManager.GetString("ActionAudioClipTemplate", resourceCulture);
            }
        }
        
        public static string RangeStartLabel {
            get {
                return ResourceManager.GetString("RangeStartLabel", resourceCulture);
            }
        }
        
        public static string ActionElementNameNds {
            get {
                return ResourceManager.GetString("ActionElementNameNds", resourceCulture);
            }
        }
        
        public static string SearchReportDefaultTitle {
            get {
                return ResourceManager.GetString("SearchReportDefaultTitle", resourceCulture);
            }
        }
        
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        public static string LpListTypeDescriptionBlock {
            get {
                return ResourceManager.GetString("LpListTypeDescriptionBlock", resourceCulture);
            }
        }
        
        public static string MinimumStepSizeLable {
            get {
                return ResourceManager.GetString("MinimumStepSizeLable", resourceCulture);
            }
        }
        
        public static string ActionNdsTemplate {
            get {
                return ResourceManager.GetString("ActionNdsTemplate", resourceCulture);
            }
        }
        
        public static string ClassTypeHuman {
            get {
                return ResourceManager.GetString("ClassTypeHuman", resourceCulture);
            }
        }
        
        public static string RangeEndLabel {
            get {
                return ResourceManager.GetString("RangeEndLabel", resourceCulture);
            }
        }
        
        public static string ActionAudioClipDescription {
            get {
                return ResourceManager.GetString("ActionAudioClipDescription", resourceCulture);
            }
        }
        
        public static string VehicleTypeMotorcycle {
            get {
                return ResourceManager.GetString("VehicleTypeMotorcycle", resourceCulture);
            }
        }
        
        public static string ActionCamDryTemplate {
            get {
                return ResourceManager.GetString("ActionCamDryTemplate", resourceCulture);
            }
        }
        
        public static string ActionAutofocusTemplate {
            get {
                return ResourceManager.GetString("ActionAutofocusTemplate", resourceCulture);
            }
        }
        
        public static string ReportCameraField {
            get {
                return ResourceManager.GetString("ReportCameraField", resourceCulture);
            }
        }
        
        public static string ActionAudioClipName {
            get {
                return ResourceManager.GetString("ActionAudioClipName", resourceCulture);
            }
        }
        
        public static string ActionSirenName {
            get {
                return ResourceManager.GetString("ActionSirenName", resourceCulture);
            }
        }
        
        public static string RoleSettingExtendedSearchFunctions {
            get {
                return ResourceManager.GetString("RoleSettingExtendedSearchFunctions", resourceCulture);
            }
        }
        
        public static string RoleSettingAccessManagementClientTools {
            get {
                return ResourceManager.GetString("RoleSettingAccessManagementClientTools", resourceCulture);
            }
        }
        
        public static string FlashingMessageSaved {
            get {
                return ResourceManager.GetString("FlashingMessageSaved", resourceCulture);
            }
        }
        
        public static string VehicleTypeBike {
            get {
                return ResourceManager.GetString("VehicleTypeBike", resourceCulture);
            }
        }
        
        public static string ActionElementNameToggle {
            get {
                return ResourceManager.GetString("ActionElementNameToggle", resourceCulture);
            }
        }
        
        public static string ActionElementNameCamera {
            get {
                return ResourceManager.GetString("ActionElementNameCamera", resourceCulture);
            }
        }
        
        public static string ColorGreen {
            get {
                return ResourceManager.GetString("ColorGreen", resourceCulture);
            }
        }
        
        public static string RoleSettingAccessVisitorManagement {
            get {
                return ResourceManager.GetString("RoleSettingAccessVisitorManagement", resourceCulture);
            }
        }
        
        public static string ColorUnknown {
            get {
                return ResourceManager.GetString("ColorUnknown", resourceCulture);
            }
        }
        
        public static string ActionElementNamePreset {
            get {
                return ResourceManager.GetString("ActionElementNamePreset", resourceCulture);
            }
        }
        
        public static string ApplyLabel {
            get {
                return ResourceManager.GetString("ApplyLabel", resourceCulture);
            }
        }
        
        public static string ReportSearchItemLoadError {
            get {
                return ResourceManager.GetString("ReportSearchItemLoadError", resourceCulture);
            }
        }
        
        public static string ColorBlue {
            get {
                return ResourceManager.GetString("ColorBlue", resourceCulture);
            }
        }
        
        public static string VehicleTypeTruck {
            get {
                return ResourceManager.GetString("VehicleTypeTruck", resourceCulture);
            }
        }
        
        public static string ActionAutofocusName {
            get {
                return ResourceManager.GetString("ActionAutofocusName", resourceCulture);
            }
        }
        
        public static string ClassTypeVehicle {
            get {
                return ResourceManager.GetString("ClassTypeVehicle", resourceCulture);
            }
        }
        
        public static string ColorBlack {
            get {
                return ResourceManager.GetString("ColorBlack", resourceCulture);
            }
        }
        
        public static string LpListTypeDescriptionAllow {
            get {
                return ResourceManager.GetString("LpListTypeDescriptionAllow", resourceCulture);
            }
        }
        
        public static string ActionCamDryDescription {
            get {
                return ResourceManager.GetString("ActionCamDryDescription", resourceCulture);
            }
        }
        
        public static string ReportCreationTimeField {
            get {
                return ResourceManager.GetString("ReportCreationTimeField", resourceCulture);
            }
        }
        
        public static string ZipArchives {
            get {
                return ResourceManager.GetString("ZipArchives", resourceCulture);
            }
        }
        
        public static string ActionAutofocusDescription {
            get {
                return ResourceManager.GetString("ActionAutofocusDescription", resourceCulture);
            }
        }
        
        public static string RoleSettingEdit {
            get {
                return ResourceManager.GetString("RoleSettingEdit", resourceCulture);
            }
        }
        
        public static string LpListTypeDescriptionNone {
            get {
                return ResourceManager.GetString("LpListTypeDescriptionNone", resourceCulture);
            }
        }
        
        public static string ClassTypeFace {
            get {
                return ResourceManager.GetString("ClassTypeFace", resourceCulture);
            }
        }
        
        public static string RoleSettingControlDewarpingView {
            get {
                return ResourceManager.GetString("RoleSettingControlDewarpingView", resourceCulture);
            }
        }
        
        public static string RoleSettingAccessCallHistory {
            get {
                return ResourceManager.GetString("RoleSettingAccessCallHistory", resourceCulture);
            }
        }
        
        public static string VehicleTypeUnknown {
            get {
                return ResourceManager.GetString("VehicleTypeUnknown", resourceCulture);
            }
        }
        
        public static string LpListTypeDescriptionCustom {
            get {
                return ResourceManager.GetString("LpListTypeDescriptionCustom", resourceCulture);
            }
        }
        
        public static string ActionRadarDescription {
            get {
                return ResourceManager.GetString("ActionRadarDescription", resourceCulture);
            }
        }
        
        public static string ActionElementNamePresets {
            get {
                return ResourceManager.GetString("ActionElementNamePresets", resourceCulture);
            }
        }
        
        public static string BackLabel {
            get {
                return ResourceManager.GetString("BackLabel", resourceCulture);
            }
        }
        
        public static string RoleSettingEditLicensePlateList {
            get {
                return ResourceManager.GetString("RoleSettingEditLicensePlateList", resourceCulture);
            }
        }
        
        public static string RoleSettingWriteLicensePlateList {
            get {
                return ResourceManager.GetString("RoleSettingWriteLicensePlateList", resourceCulture);
            }
        }
        
        public static string RoleSettingReadLicensePlateList {
            get {
                return ResourceManager.GetString("RoleSettingReadLicensePlateList", resourceCulture);
            }
        }
        
        public static string RoleSettingSecurityLicensePlateList {
            get {
                return ResourceManager.GetString("RoleSettingSecurityLicensePlateList", resourceCulture);
            }
        }
        
        public static string ActionElementNameCameras {
            get {
                return ResourceManager.GetString("ActionElementNameCameras", resourceCulture);
            }
        }
        
        public static string ReportCreatedByField {
            get {
                return ResourceManager.GetString("ReportCreatedByField", resourceCulture);
            }
        }
        
        public static string ActionSirenDescription {
            get {
                return ResourceManager.GetString("ActionSirenDescription", resourceCulture);
            }
        }
        
        public static string ModuleTypeUnknownPlugin {
            get {
                return ResourceManager.GetString("ModuleTypeUnknownPlugin", resourceCulture);
            }
        }
        
        public static string ClassTypeLicensePlate {
            get {
                return ResourceManager.GetString("ClassTypeLicensePlate", resourceCulture);
            }
        }
        
        public static string RoleSettingManageSecurity {
            get {
                return ResourceManager.GetString("RoleSettingManageSecurity", resourceCulture);
            }
        }
        
        public static string RoleSettingPtzOperatorControls {
            get {
                return ResourceManager.GetString("RoleSettingPtzOperatorControls", resourceCulture);
            }
        }
        
        public static string RoleSettingSpeakerOperatorControl {
            get {
                return ResourceManager.GetString("RoleSettingSpeakerOperatorControl", resourceCulture);
            }
        }
        
        public static string ModuleTypeMetadataProcessor {
            get {
                return ResourceManager.GetString("ModuleTypeMetadataProcessor", resourceCulture);
            }
        }
        
        public static string ActionCamDryName {
            get {
                return ResourceManager.GetString("ActionCamDryName", resourceCulture);
            }
        }
        
        public static string VehicleTypeBicycle {
            get {
                return ResourceManager.GetString("VehicleTypeBicycle", resourceCulture);
            }
        }
        
        public static string ActionSirenTemplate {
            get {
                return ResourceManager.GetString("ActionSirenTemplate", resourceCulture);
            }
        }
        
        public static string ClassTypeNone {
            get {
                return ResourceManager.GetString("ClassTypeNone", resourceCulture);
            }
        }
        
        public static string RoleSettingRemoteFocus {
            get {
                return ResourceManager.GetString("RoleSettingRemoteFocus", resourceCulture);
            }
        }
        
        public static string RoleSettingTemperatureOperatorControl {
            get {
                return ResourceManager.GetString("RoleSettingTemperatureOperatorControl", resourceCulture);
            }
        }
        
        public static string ReportFileRootName {
            get {
                return ResourceManager.GetString("ReportFileRootName", resourceCulture);
            }
        }
        
        public static string ColorWhite {
            get {
                return ResourceManager.GetString("ColorWhite", resourceCulture);
            }
        }
    }
}
