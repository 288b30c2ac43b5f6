using System.Collections.Generic;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Reads and changes items of the management server's configuration tree. The setters
    /// validate on the server before saving and throw when either step fails.
    /// </summary>
    public interface IConfigApiUtilityService
    {
        List<ConfigurationItem> GetSubItemsForHardware(ConfigurationItem hardware, bool getOnlyEnabledDevices, IEnumerable<string> validItemTypes = null);
        void SetProperty(ConfigurationItem configItem, string propertyKey, string newValue);
        void SaveConfigItem(ConfigurationItem configItem);
        void SetEnabled(ConfigurationItem configItem, bool enabled);
        ConfigurationItem GetRefreshedConfigItem(ConfigurationItem item);
        ConfigurationItem GetFolderItems(ConfigurationItem parentItem, string folderItemType);
        List<ConfigurationItem> GetAllRecordingServers();
        List<ConfigurationItem> GetHardwareItems(ConfigurationItem recordingServerIn = null);
        ConfigurationItem GetDriverSettingsForHardware(ConfigurationItem hardware);
        List<ConfigurationItem> GetRecordingServerStorages(ConfigurationItem recordingServer);
        ConfigurationItem GetServerSubFolderByItemType(string itemType);
        List<ConfigurationItem> GetAllTimeProfiles();
        List<ConfigurationItem> GetAllRules();
    }
}
