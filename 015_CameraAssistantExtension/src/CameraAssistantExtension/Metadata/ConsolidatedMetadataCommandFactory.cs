/*
 * Builds an async command that flips a device's consolidated metadata setting and keeps the
 * device, the view model and the cached metadata record in step. A run reads the current flag from
 * the view model and switches analytics data off on the device's metadata items. It then applies
 * the new consolidated setting, waits a second, and switches analytics back on for either all
 * items or only those that were on before. The view model flag and this camera's cache entry
 * change only after the device change succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Configuration;
using Telvonex.OptimizerCommon.Persistence.DeviceData;
using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;
using Telvonex.SearchAgents.Configuration;
using CommunityToolkit.Mvvm.Input;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.Metadata
{
    internal class ConsolidatedMetadataCommandFactory
    {
        private readonly FQID cameraFqid;
        private readonly IMetadataDeviceService metadataDeviceService;
        private readonly IConsolidatedMetadataConfiguration consolidatedMetadataConfiguration;

        public ConsolidatedMetadataCommandFactory(FQID cameraFqid, IMetadataDeviceService metadataDeviceService, IConsolidatedMetadataConfiguration consolidatedMetadataConfiguration)
        {
            this.cameraFqid = cameraFqid;
            this.metadataDeviceService = metadataDeviceService;
            this.consolidatedMetadataConfiguration = consolidatedMetadataConfiguration;
        }

        public IAsyncRelayCommand<DeviceMetadataConfigurationViewModel> CreateToggleCommand()
        {
            return new AsyncRelayCommand<DeviceMetadataConfigurationViewModel>(RunCommandAsync);
        }

        /// <summary>
        /// The new value comes from the view model rather than a parameter, so each run flips it.
        /// Any exception puts the old value back and is logged, not rethrown, so the command's task
        /// completes normally. That includes an exception from the cache update or the tracking
        /// call after the flag was already set.
        /// </summary>
        private async Task RunCommandAsync(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            var oldValue = deviceViewModel.IsConsolidatedMetadataEnabled;
            var newValue = !oldValue;

            try
            {
                await ConfigureConsolidatedMetadataAsync(deviceViewModel, enableConsolidatedMetadata: newValue);
                deviceViewModel.IsConsolidatedMetadataEnabled = newValue;
                await UpdateCacheAsync(deviceViewModel);
                Log.Debug($"Consolidated metadata set to {newValue} for {deviceViewModel.Device.Name}");
                Tracker.Instance.TrackEvent("Consolidated Metadata Setting Changed", "Enabled", newValue.ToString());
            }
            catch (Exception ex)
            {
                deviceViewModel.IsConsolidatedMetadataEnabled = oldValue;
                Log.Error($"Toggle consolidated metadata failed for {deviceViewModel.Device.Name}: {ex.Message}");
            }
        }

        private async Task ConfigureConsolidatedMetadataAsync(DeviceMetadataConfigurationViewModel deviceViewModel, bool enableConsolidatedMetadata)
        {
            // Get and save the state of analytics data enable from before modifying the setting
            var allMetadataItems = deviceViewModel.MetadataItems;
            // For example, with items A, B and C where only B has analytics on, this list holds
            // just B.
            var enabledMetadataItems = await GetEnabledAnalyticsItemsAsync(deviceViewModel);

            // Disable analytics data
            await ConfigureAnalyticDataAsync(enabledMetadataItems, false);

            // Configure consolidated metadata
            try
            {
                // If this throws, analytics is restored only for the captured items. The original
                // exception is then rethrown to RunCommandAsync, which reverts the view model
                // flag.
                await consolidatedMetadataConfiguration.ConfigureAsync(enableConsolidatedMetadata);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to configure consolidated metadata for {deviceViewModel.Device.Name}: {ex.Message}. Trying to restore analytics enable state...");
                await Task.Delay(TimeSpan.FromSeconds(1)); // Wait for the metadata on events task to have time to finish
                await ConfigureAnalyticDataAsync(enabledMetadataItems, true); // Restore the state of analytics data enable
                throw;
            }

            // Wait for consolidated metadata configuration to be available over the configuration server (for when enableConsolidatedMetadata is false)
            await Task.Delay(TimeSpan.FromSeconds(1));

            // Restore the state of analytics data enable
            if (enableConsolidatedMetadata)
            {
                // Enabling turns analytics on for every item, not only the captured ones: in the
                // A, B, C example all three end up on. The view model's analytics flag is set to
                // true to match.
                await ConfigureAnalyticDataAsync(allMetadataItems, true);
                deviceViewModel.IsAnalyticsDataEnabled = true;
            }
            else
            {
                // Disabling returns to the captured state, so in the same example only B is
                // switched back on.
                await ConfigureAnalyticDataAsync(enabledMetadataItems, true);
            }
        }

        private Task<List<ConfigurationItem>> GetEnabledAnalyticsItemsAsync(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            return Task.Run(() =>
            {
                return deviceViewModel.MetadataItems.Where(i => metadataDeviceService.IsAnalyticsDataEnabled(i)).ToList();
            });
        }

        /// <summary>
        /// Items are copied to a list and configured one by one on a thread-pool thread. If one
        /// item throws, the rest are skipped and the returned task faults.
        /// </summary>
        private Task ConfigureAnalyticDataAsync(IEnumerable<ConfigurationItem> items, bool enable)
        {
            return Task.Run(() =>
            {
                items.ToList().ForEach(i => metadataDeviceService.ConfigureAnalyticsSupport(i, enable));
            });
        }

        private async Task UpdateCacheAsync(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            // Nothing is written when the cache has no entry for the factory's camera. Otherwise
            // the cached record takes the view model's flag and is persisted.
            if (DeviceDataCacheManager.MetadataInfo.TryGetData(cameraFqid, out IDeviceData<MetadataConfiguration> cachedMetadataInfo))
            {
                var metadataConfiguration = cachedMetadataInfo.Value;
                metadataConfiguration.IsConsolidatedMetadataEnabled = deviceViewModel.IsConsolidatedMetadataEnabled;
                await DeviceDataCacheManager.MetadataInfo.SetAndFlushDataAsync(cameraFqid, metadataConfiguration);
            }
        }
    }
}
