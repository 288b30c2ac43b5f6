/*
 * The constructor opens its own configuration API client to the given server, so construction
 * fails when that connection cannot be made. Each read or write finds the driver settings in three
 * steps: it takes the metadata item's Id property, reads the DeviceDriverSettings item with that
 * id, and then takes that item's DeviceSettings child. Within that group, a setting is found by
 * the middle part of its key. Reads treat a missing settings group or a missing setting as
 * disabled. Writes throw instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.Configuration
{
    /// <summary>
    /// Reads and changes, through the VMS's configuration API, what a hardware's metadata devices
    /// record: the analytics data and the event data of the device's metadata stream. Both are
    /// settings of the metadata device's driver ("AnalyticsData", "EventData": Yes or No).
    /// </summary>
    [Localizable(false)]
    public class MetadataDeviceService : IMetadataDeviceService
    {
        private const string AnalyticsDataSetting = "AnalyticsData";
        private const string EventDataSetting = "EventData";

        private readonly ConfigApiClient client;

        public MetadataDeviceService(ServerId serverId)
        {
            // Initialize is called at once because the client throws on any call made before it.
            client = new ConfigApiClient { ServerAddress = serverId.ServerHostname, Serverport = serverId.Serverport };
            client.Initialize();
        }

        public List<ConfigurationItem> GetMetadataConfigurationItems(ConfigurationItem hardwareItem)
        {
            // A hardware with no metadata folder gives null here, which becomes an empty list;
            // only children of type Metadata are kept.
            return (client.GetChildItems(hardwareItem.Path + "/MetadataFolder") ?? new ConfigurationItem[0])
                .Where(i => i.ItemType == ItemTypes.Metadata)
                .ToList();
        }

        public bool IsAnalyticsDataEnabled(ConfigurationItem metadata)
        {
            // Missing settings, a missing setting or a missing value all give false.
            return IsYes(GetSetting(GetSettings(metadata), AnalyticsDataSetting)?.Value);
        }

        public bool IsEventsDataEnabled(ConfigurationItem metadata)
        {
            return IsYes(GetSetting(GetSettings(metadata), EventDataSetting)?.Value);
        }

        public void ConfigureAnalyticsSupport(ConfigurationItem metadata, bool enable)
        {
            Configure(metadata, AnalyticsDataSetting, enable);
        }

        public void ConfigureEventSupport(ConfigurationItem metadata, bool enable)
        {
            Configure(metadata, EventDataSetting, enable);
        }

        private void Configure(ConfigurationItem metadata, string setting, bool enable)
        {
            var settings = GetSettings(metadata) ?? throw new InvalidOperationException("No driver settings for " + metadata.DisplayName);
            var property = GetSetting(settings, setting) ?? throw new InvalidOperationException(metadata.DisplayName + " has no setting " + setting);
            // Only this one property changes, but the whole settings group is sent back and
            // validated by the server.
            property.Value = enable ? "Yes" : "No";
            var result = client.SetItem(settings);
            if (!result.ValidatedOk)
            {
                // The message joins every error text with "; ", and a result with no error list
                // adds nothing after the colon.
                throw new InvalidOperationException("The setting " + setting + " of " + metadata.DisplayName + " was refused: "
                    + string.Join("; ", (result.ErrorResults ?? new ErrorResult[0]).Select(e => e.ErrorText)));
            }
        }

        /// <summary>
        /// The settings group of the metadata device's driver settings.
        /// </summary>
        private ConfigurationItem GetSettings(ConfigurationItem metadata)
        {
            // With no Id property the id is null, and the lookup path becomes
            // "DeviceDriverSettings[]".
            var id = metadata.Properties.FirstOrDefault(p => p.Key == "Id")?.Value;
            var driverSettings = client.GetItem("DeviceDriverSettings[" + id + "]");
            // The first child of type DeviceSettings is taken; null when the item or its children
            // are missing.
            return driverSettings?.Children?.FirstOrDefault(c => c.ItemType == "DeviceSettings");
        }

        /// <summary>
        /// Driver setting keys have the form "device/Name/id".
        /// </summary>
        private static Property GetSetting(ConfigurationItem settings, string name)
        {
            // For example, the key "device/AnalyticsData/7" splits into three parts and its second
            // part, "AnalyticsData", matches. A key without "/" has no second part and never
            // matches.
            return settings?.Properties?.FirstOrDefault(p => p.Key.Split('/').ElementAtOrDefault(1) == name);
        }

        private static bool IsYes(string value)
        {
            // "Yes" or "True" in any case count as enabled; "No", null and any other value give
            // false.
            return string.Equals(value, "Yes", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "True", StringComparison.OrdinalIgnoreCase);
        }
    }
}
