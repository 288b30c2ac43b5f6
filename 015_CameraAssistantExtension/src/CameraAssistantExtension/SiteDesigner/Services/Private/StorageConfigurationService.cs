/*
 * Wraps the storage-related Configuration API calls for one site: reading and writing storage
 * properties through a utility service, and running server methods that add a storage, list the
 * devices using a storage, and move a device to another storage. Each server method runs in two
 * steps. A first InvokeMethod on the target item yields a parameter item, and SetParameter fills
 * that item's parameters. A second InvokeMethod, passing that item back with false, returns a
 * response. The response's State property decides success, and any other outcome throws an
 * exception carrying the response text.
 */
using Telvonex.OptimizerCommon.Administration;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    internal class StorageConfigurationService : BaseConfigurationService, IStorageConfigurationService
    {
        /// <summary>
        /// Passed only to both calls of ChangeDeviceRecordingStorage; the other methods use the
        /// overload without a timeout.
        /// </summary>
        public static readonly TimeSpan MethodTimeout = TimeSpan.FromSeconds(30);
        public static readonly string GetStorageDevicesMethod = "GetDevicesUsingStorage";
        public static readonly string AddStorageMethod = "AddStorage";
        public static readonly string ChangeDeviceStorageMethod = "ChangeDeviceRecordingStorage";

        /// <summary>
        /// Parameter keys for ChangeDeviceRecordingStorage: the name of the target storage, and
        /// whether existing recordings move with the device.
        /// </summary>
        public static readonly string StorageItemPath = "ItemSelection";
        public static readonly string StorageMoveDataBool = "moveData";

        private readonly IConfigApiUtilityService configApiUtilityService;

        public StorageConfigurationService(ServerId siteId) : base(siteId)
        {
            configApiUtilityService = new ConfigApiUtilityService();
        }

        public void SetName(ConfigurationItem storage, string value) =>
            configApiUtilityService.SetProperty(storage, StorageProperties.Name, value);

        /// <summary>
        /// Stored as a minutes count in text, so TimeSpan.FromDays(7) is written as "10080".
        /// </summary>
        public void SetRetainMinutes(ConfigurationItem storage, TimeSpan value) =>
            configApiUtilityService.SetProperty(storage, StorageProperties.RetainMinutes, value.TotalMinutes.ToString());

        public string GetName(ConfigurationItem storage) => GetStringValueFromKey(storage, StorageProperties.Name);

        public string GetDiskPath(ConfigurationItem storage) =>
            storage.TryGetProperty(StorageProperties.DiskPath, out Property prop) ? prop.Value : null;

        public bool GetIsDefault(ConfigurationItem storage)
        {
            // bool.Parse throws when the property is absent (null here) or when its text is not
            // "true" or "false" in some casing.
            string ret = storage.TryGetProperty(StorageProperties.IsDefault, out Property prop) ? prop.Value : null;
            return bool.Parse(ret);
        }

        /// <summary>
        /// The numeric settings arrive as strings and are passed through unchanged, and the storage
        /// folder is looked up under the recording server item.
        /// </summary>
        public void AddStorage(ConfigurationItem recordingServerItem, string name, string description,
            string retentionTimeInMinutes, string maxSizeMb, string diskPath, bool signing = false)
        {
            var storageFolder = GetStorageFolder(recordingServerItem);
            var addStorageMethodParam = InvokeMethod(ServiceSiteId, storageFolder, StorageConfigurationService.AddStorageMethod);

            SetParameter(addStorageMethodParam, StorageProperties.Name, name);
            SetParameter(addStorageMethodParam, StorageProperties.Description, description);
            SetParameter(addStorageMethodParam, StorageProperties.DiskPath, diskPath);
            SetParameter(addStorageMethodParam, StorageProperties.RetainMinutes, retentionTimeInMinutes);
            SetParameter(addStorageMethodParam, StorageProperties.MaxSizeInMb, maxSizeMb);
            // bool.ToString writes "True" or "False".
            SetParameter(addStorageMethodParam, StorageProperties.IsSigning, signing.ToString());

            var response = InvokeMethod(ServiceSiteId, addStorageMethodParam, StorageConfigurationService.AddStorageMethod, false);

            var responseStateProp = response.Properties.FirstOrDefault(p => p.Key == "State");

            // Only an explicit "Success" state counts, and a missing State property also throws.
            if (responseStateProp == null || responseStateProp.Value != "Success")
            {
                throw new Exception($"Failed to add storage: {response}");
            }
        }

        public List<ConfigurationItem> GetStorageDevices(ConfigurationItem storageItem)
        {
            var getStorageDevicesMethodParam =
                InvokeMethod(ServiceSiteId, storageItem, StorageConfigurationService.GetStorageDevicesMethod);

            var response =
                InvokeMethod(ServiceSiteId, getStorageDevicesMethodParam, StorageConfigurationService.GetStorageDevicesMethod, false);

            var stateProp = response.Properties.FirstOrDefault(p => p.Key == "State");
            // Success also needs child items, and each child of the response is returned as a
            // device item.
            if (stateProp != null && stateProp.Value == "Success" && response.Children != null)
            {
                return response.Children.ToList();
            }

            throw new Exception($"Failed to devices using the storage: {response}");
        }

        public void SetStorageForDevice(ConfigurationItem deviceItem, string newStorageName, bool moveData = true)
        {
            var changeStorageMethodParam =
                InvokeMethod(ServiceSiteId, deviceItem, StorageConfigurationService.ChangeDeviceStorageMethod, true, MethodTimeout);

            SetParameter(changeStorageMethodParam, StorageConfigurationService.StorageItemPath, newStorageName);
            // moveData is sent as "True" or "False" text.
            SetParameter(changeStorageMethodParam, StorageConfigurationService.StorageMoveDataBool, moveData.ToString());

            var response = InvokeMethod(ServiceSiteId, changeStorageMethodParam, StorageConfigurationService.ChangeDeviceStorageMethod, false, MethodTimeout);

            var responseStateProp = response.Properties.FirstOrDefault(p => p.Key == "State");

            // Unlike the other methods, this one accepts "Completed" as well as "Success".
            if (responseStateProp == null || (responseStateProp.Value != "Success" && responseStateProp.Value != "Completed"))
            {
                throw new Exception($"Failed to change device storage: {response}");
            }
        }

        /// <summary>
        /// Returns the first child of type StorageFolder under a RecordingServer item, or null when
        /// the item is null or has another type.
        /// </summary>
        private ConfigurationItem GetStorageFolder(ConfigurationItem recordingServer)
        {
            ConfigurationItem storageFolder = null;

            if (recordingServer?.ItemType == "RecordingServer")
            {
                var children = ConfigurationService.GetChildItems(recordingServer.Path)?.ToList();
                storageFolder = children.FirstOrDefault(c => c.ItemType == "StorageFolder");
            }

            return storageFolder;
        }
    }
}
