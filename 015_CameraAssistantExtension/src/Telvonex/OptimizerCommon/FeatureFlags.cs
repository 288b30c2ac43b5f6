/*
 * Exposes on/off feature switches stored as values under one Features registry key. Each property
 * calls ReadBool on every get and passes false as the default. No value is cached in this class.
 */
using System.ComponentModel;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon
{
    [Localizable(false)]
    public class FeatureFlags
    {
        /// <summary>
        /// The path has no hive prefix, so the hive used is whatever RegistryService decides.
        /// </summary>
        private static IRegistryService registryService = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\Features");

        /// <summary>
        /// The string key passed to ReadBool is the registry value name. Renaming a property
        /// without its key keeps existing registry settings working.
        /// </summary>
        public static bool PasswordManager => registryService.ReadBool("PasswordManager", false);
        public static bool PtzAutotracking => registryService.ReadBool("PtzAutotracking", false);
        public static bool SpeakerManager => registryService.ReadBool("SpeakerManager", false);
        public static bool LpvSearch => registryService.ReadBool("LpvSearch", false);
        public static bool SiteController => registryService.ReadBool("SiteController", false);
        public static bool OscManager => registryService.ReadBool("OscManager", false);
        public static bool EventPluginManager => registryService.ReadBool("EventPluginManager", false);
        public static bool DirectDeviceConnection => registryService.ReadBool("DirectDeviceConnection", false);
        public static bool RoleSettings => registryService.ReadBool("RoleSettings", false);
        /// <summary>
        /// The registry value is named "TelvonexWebView", not the property name, so a search by
        /// property name will not find it in the registry.
        /// </summary>
        public static bool TelvonexWebViewPlugin => registryService.ReadBool("TelvonexWebView", false);
        public static bool SystemOverview => registryService.ReadBool("SystemOverview", false);
        public static bool LicensePlateListManager => registryService.ReadBool("LicensePlateListManager", false);
        public static bool MicrophoneView => registryService.ReadBool("MicrophoneView", false);
        public static bool AudioManagerEdge => registryService.ReadBool("AudioManagerEdge", false);
        public static bool VehicleColor => registryService.ReadBool("VehicleColor", false);
        public static bool ForensicServerSearch => registryService.ReadBool("ForensicServerSearch", false);
        public static bool SiteDesignerImport => registryService.ReadBool("SiteDesignerImport", false);
        public static bool ClothingColor => registryService.ReadBool("ClothingColor", false);
        public static bool IntercomAuxiliaryActions => registryService.ReadBool("IntercomAuxiliaryActions", false);
        public static bool EventHelper => registryService.ReadBool("EventHelper", false);
        public static bool DeviceBridge => registryService.ReadBool("DeviceBridge", false);
    }
}
