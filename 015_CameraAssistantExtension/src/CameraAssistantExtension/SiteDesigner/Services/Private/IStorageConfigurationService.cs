/*
 * Storage configuration over configuration items. It adds a storage to a folder and assigns a
 * device to a storage by name. It reads a storage's disk path, default flag, name and devices, and
 * sets its name and retention.
 */
using System;
using System.Collections.Generic;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal interface IStorageConfigurationService
    {
        /// <summary>
        /// Retention minutes and maximum size arrive as strings; signing is off unless requested.
        /// </summary>
        void AddStorage(ConfigurationItem storageFolder, string name, string description, string retentionTimeInMinutes, string maxSizeMb, string diskPath, bool signing = false);
        void SetStorageForDevice(ConfigurationItem deviceItem, string newStorageName, bool moveData = true);
        string GetDiskPath(ConfigurationItem storage);
        bool GetIsDefault(ConfigurationItem storage);
        string GetName(ConfigurationItem storage);
        List<ConfigurationItem> GetStorageDevices(ConfigurationItem storageItem);
        void SetName(ConfigurationItem storage, string value);
        /// <summary>
        /// Takes retention as a TimeSpan, whereas AddStorage takes minutes as a string.
        /// </summary>
        void SetRetainMinutes(ConfigurationItem storage, TimeSpan value);
    }
}
