/*
 * Wraps one ConfigApiClient, held in a static field and shared by every instance, to read and
 * write VideoOS configuration items on the master site's management server. Reads walk the item
 * tree by path: they start at the root "/" or at a given item, and find folders among its children
 * by ItemType. The write methods SetProperty, SetEnabled and SaveConfigItem follow one sequence.
 * They change the item locally, call ValidateItem, and send it with SetItem only when validation
 * passes; otherwise they throw ConfigApiValidationException. The client is created only in the
 * constructor, so an instance must exist before any method can reach it.
 */
using Telvonex.OptimizerCommon.Administration.MipSdk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    public class ConfigApiUtilityService : IConfigApiUtilityService
    {
        /// <summary>
        /// Static, so every instance uses the same connection; it stays null until the first
        /// constructor runs.
        /// </summary>
        private static ConfigApiClient client = null;

        public ConfigApiUtilityService()
        {
            // Only the first construction creates and initializes the client; later instances
            // reuse it, even if the master site changes afterwards.
            if (client == null)
            {
              
                client = new ConfigApiClient()
                {
                    ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                    Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
                };
                                
                // The client must be initialized before any GetItem, GetChildItems, ValidateItem
                // or SetItem call made by the methods below.
                client.Initialize();
            }
        }

        public ConfigurationItem GetParentItem(ConfigurationItem configItem)
        {
            return client.GetItem(configItem.ParentPath);
        }

        /// <summary>
        /// Returns the children of each of the hardware's sub-items whose type passes
        /// IsValidSubItemType, flattened into one list; a null hardware or missing children give an
        /// empty list.
        /// </summary>
        public List<ConfigurationItem> GetSubItemsForHardware(ConfigurationItem hardware, bool getOnlyEnabledDevices, IEnumerable<string> validItemTypes = null)
        {
            List<ConfigurationItem> items = new List<ConfigurationItem>();

            if (hardware != null)
            {
                ConfigurationItem[] subItems = client.GetChildItems(hardware.Path);
                if (subItems != null)
                {
                    foreach (var subItem in subItems.Where(d=>ConfigApiHelper.IsValidSubItemType(d, validItemTypes)))
                    {
                        if(subItem != null)
                        { 
                            ConfigurationItem[] cameras = client.GetChildItems(subItem.Path);
                            if (cameras != null && cameras.Any())
                            {
                                List<ConfigurationItem> cameraItems = new List<ConfigurationItem>();

                                // Devices whose EnableProperty is off are dropped only when
                                // getOnlyEnabledDevices is true.
                                if (getOnlyEnabledDevices) cameraItems.AddRange(cameras.Where(d => d.EnableProperty.Enabled));
                                else cameraItems.AddRange(cameras);

                                // Sorting happens within each sub-item group, so the result is
                                // ordered by group first and then by channel; "Channel" must hold
                                // integer text, and channels "10" and "2" sort as 2 then 10, not
                                // in string order.
                                var sortedCams = cameraItems.OrderBy(d => int.Parse(d.Properties.FirstOrDefault(p => p.Key == "Channel").Value));
                                items.AddRange(sortedCams);
                            }
                        }
                    }
                }
            }         
            return items;
        }

        public void SetProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            Property property;
            // An unknown key throws before anything is validated or sent to the server.
            if (!ConfigApiHelper.TryGetProperty(configItem, propertyKey, out property))
                throw new Exception(propertyKey + " could not be set");
            property.Value = newValue;

            ValidateResult validateResult = client.ValidateItem(configItem);

            if (validateResult.ValidatedOk)
            {
                configItem = client.SetItem(configItem).ResultItem;
                // Reads the property again from the item the server returned, to confirm it stored
                // exactly newValue.
                if (!ConfigApiHelper.TryGetProperty(configItem, propertyKey, out property) || property.Value != newValue)
                    throw new Exception(property.DisplayName + " could not be set");
            }
            else
            {
                throw new ConfigApiValidationException(validateResult);
            }
        }

        /// <summary>
        /// Saves whatever changes the caller already made; success means only that SetItem returned
        /// a result item, and no property values are compared.
        /// </summary>
        public void SaveConfigItem(ConfigurationItem configItem)
        {
            ValidateResult validateResult = client.ValidateItem(configItem);

            if (validateResult.ValidatedOk)
            {
                ConfigurationItem configItemRes = client.SetItem(configItem).ResultItem;

                if (configItemRes == null)
                {
                    throw new Exception("Config item could not be set");
                }
            }
            else
            {
                throw new ConfigApiValidationException(validateResult);
            }
        }

        public void SetEnabled(ConfigurationItem configItem, bool enabled)
        {
            // The flag is changed on the caller's object before validation, so it keeps the new
            // value even when validation fails.
            configItem.EnableProperty.Enabled = enabled;

            ValidateResult validateResult = client.ValidateItem(configItem);

            if (validateResult.ValidatedOk)
            {
                configItem = client.SetItem(configItem).ResultItem;
                // Checks the item returned by SetItem, not the local copy, to confirm the server
                // applied the flag.
                if (configItem.EnableProperty.Enabled != enabled)
                    throw new Exception("Enabled property for '" + configItem.DisplayName + "' could not be set");
            }
            else
            {
                throw new ConfigApiValidationException(validateResult);
            }
        }

        public ConfigurationItem GetRefreshedConfigItem(ConfigurationItem item)
        {
            return client.GetItem(item.Path);
        }

        /// <summary>
        /// Returns only the first child of the first child folder whose ItemType matches, or null
        /// if that folder is empty; it does not return a list.
        /// </summary>
        public ConfigurationItem GetFolderItems(ConfigurationItem parentItem, string folderItemType)
        {
            ConfigurationItem folderItem = (client.GetChildItems(parentItem.Path) ?? Enumerable.Empty<ConfigurationItem>())
                .FirstOrDefault(f => f.ItemType == folderItemType);

            return (client.GetChildItems(folderItem.Path) ?? Enumerable.Empty<ConfigurationItem>())
                .FirstOrDefault();
        }

        public List<ConfigurationItem> GetAllAccessControlSystems()
        {
            var root = client.GetItem("/") ?? throw new Exception("Could not get configuration root.");

            var acsFolder = client.GetChildItems(root.Path)
                .FirstOrDefault(c => c.ItemType == "AccessControlSystemFolder");

            // Throws when no AccessControlSystemFolder child exists or its path is empty.
            var acsItems = client.GetChildItems((!string.IsNullOrEmpty(acsFolder?.Path) ? acsFolder.Path : throw new Exception("Access Control System folder not found")));
            var accessControlUnitFolder = new List<ConfigurationItem>();
            foreach (var item in acsItems)
            {
                // Each system's units are read from its fixed "AccessControlUnitFolder" sub-path
                // and appended, so the result is one flat list across all systems.
                accessControlUnitFolder.AddRange(
                    client.GetChildItems(item.Path + "/AccessControlUnitFolder"));
            }

            return accessControlUnitFolder;
        }

        public List<ConfigurationItem> GetAllRecordingServers()
        {
            var root = client.GetItem("/") ?? throw new Exception("Could not get configuration root.");

            var recordingServerFolder = client.GetChildItems(root.Path)
                .FirstOrDefault(c => c.ItemType == "RecordingServerFolder");

            return client.GetChildItems(recordingServerFolder.Path)
                .ToList();
        }

        /// <summary>
        /// With no argument, collects hardware under every recording server in
        /// "/RecordingServerFolder"; otherwise it reads only the given server's "HardwareFolder".
        /// </summary>
        public List<ConfigurationItem> GetHardwareItems(ConfigurationItem recordingServerIn = null)
        {
            var list = new List<ConfigurationItem>();
            if (recordingServerIn == null)
            {
                var recordingServers = client.GetChildItems("/RecordingServerFolder");
                foreach (var item in recordingServers)
                {
                    list.AddRange(client.GetChildItems(item.Path + "/HardwareFolder"));
                }
                    
            }
            else
            {
                list.AddRange(client.GetChildItems(recordingServerIn.Path + "/HardwareFolder"));
            }
            return list;
        }

        public ConfigurationItem GetDriverSettingsForHardware(ConfigurationItem hardware)
        {
            // The driver settings item is addressed by a path built from the hardware's "Id"
            // property, e.g. an Id of X gives "HardwareDriverSettings[X]".
            var hardwareId = ConfigApiHelper.GetProperty(hardware, "Id").Value;
            return client.GetItem($"HardwareDriverSettings[{hardwareId}]");
        }

        public List<ConfigurationItem> GetRecordingServerStorages(ConfigurationItem recordingServer)
        {
            // Only items of type "RecordingServer" are accepted, because their storages sit in a
            // "StorageFolder" child.
            if (recordingServer == null || recordingServer.ItemType != "RecordingServer")
                throw new Exception("Invalid config item");
            
            var storageFolder = client.GetChildItems(recordingServer.Path).ToList()
                .FirstOrDefault(c => c.ItemType == "StorageFolder");
            
            return client.GetChildItems(storageFolder.Path)
                .ToList();
        }
        
        /// <summary>
        /// Returns the first root child with the given ItemType, or null if none matches.
        /// </summary>
        public ConfigurationItem GetServerSubFolderByItemType(string itemType)
        {
            var root = client.GetItem("/") ?? throw new Exception("Could not get configuration root.");

            return client.GetChildItems(root.Path)
                .FirstOrDefault(c => c.ItemType == itemType);
        }

        public List<ConfigurationItem> GetAllTimeProfiles()
        {
            var timeProfiles = new List<ConfigurationItem>();
            var timeProfileFolder = GetServerSubFolderByItemType("TimeProfileFolder");

            // A null child array from the server becomes an empty list instead.
            timeProfiles = client.GetChildItems(timeProfileFolder.Path)?.ToList() ??
                           timeProfiles;

            return timeProfiles;
        }

        public List<ConfigurationItem> GetAllRules()
        {
            var rules = new List<ConfigurationItem>();
            var ruleFolder = GetServerSubFolderByItemType("RuleFolder");

            // As for time profiles, a null child array yields an empty list.
            rules = client.GetChildItems(ruleFolder.Path)?.ToList() ?? rules;

            return rules;
        }
    }
}
