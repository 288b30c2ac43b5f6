/*
 * Toggles consolidated metadata. It passes the new value to the consolidated configuration, then
 * on a worker thread either switches analytics data on for every item or restarts every item's
 * stream. Only after that does it store the new flag. A failure in ConfigureAsync restores the old
 * flag and is logged. Failures in the restart step are caught and logged inside it, so the toggle
 * still counts as done. It has no CanExecute override, so only the base checks apply.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Configuration;
using Telvonex.SearchAgents.Configuration;

namespace CameraAssistantExtension.Metadata
{
   internal class ToggleConsolidatedMetadataCommand : LongRunningCommand<DeviceMetadataConfiguration>
   {
      private readonly IMetadataDeviceService metadataDeviceService;
      private readonly ConsolidatedMetadataConfiguration consolidatedMetadataConfiguration;

      public ToggleConsolidatedMetadataCommand(IMetadataDeviceService metadataDeviceService, ConsolidatedMetadataConfiguration consolidatedMetadataConfiguration)
      {
         this.metadataDeviceService = metadataDeviceService;
         this.consolidatedMetadataConfiguration = consolidatedMetadataConfiguration;
      }

      public override async Task RunCommandAsync(DeviceMetadataConfiguration configuration)
      {
         bool oldValue = configuration.IsConsolidatedMetadataEnabled;
         bool newValue = !oldValue;

         try
         {
            await ConfigureConsolidatedMetadataAsync(configuration, newValue);

            configuration.IsConsolidatedMetadataEnabled = newValue;
            Log.Debug($"Consolidated metadata set to {newValue} for {configuration.Device.Name}");

            Tracker.Instance.TrackEvent(
               "Consolidated Metadata Setting Changed",
               "Enabled",
               newValue.ToString());
         }
         catch (Exception ex)
         {
            configuration.IsConsolidatedMetadataEnabled = oldValue;
            Log.Error($"Toggle consolidated metadata failed for {configuration.Device.Name}: {ex.Message}");
         }
      }

      private async Task ConfigureConsolidatedMetadataAsync(DeviceMetadataConfiguration configuration, bool enable)
      {
         // Passes the default token, which cannot be cancelled.
         await consolidatedMetadataConfiguration.ConfigureAsync(enable, default(CancellationToken));
         await RestartAndConfigureDeviceAnalyticsDataAsync(configuration, enable);
      }

      private Task RestartAndConfigureDeviceAnalyticsDataAsync(DeviceMetadataConfiguration configuration, bool enable)
      {
         return Task.Run(() =>
         {
            try
            {
               // Example: enabling while analytics is null or false switches analytics on.
               // Disabling, or enabling with analytics already true, restarts the streams instead.
               if (configuration.IsAnalyticsDataEnabled != true && enable)
               {
                  EnableAnalyticData(configuration);
               }
               else
               {
                  RestartStreams(configuration);
               }
            }
            catch (Exception ex)
            {
               // Swallowing the error here lets the caller store the new consolidated flag and
               // track the change.
               Log.Error($"Failed to restart and configure analytics data for {configuration.Device.Name}: {ex.Message}");
            }
         });
      }

      private void EnableAnalyticData(DeviceMetadataConfiguration configuration)
      {
         configuration.MetadataItems.ForEach(i => metadataDeviceService.ConfigureAnalyticsSupport(i, true));
         // Updating the flag keeps the analytics toggle consistent with the items just configured.
         configuration.IsAnalyticsDataEnabled = true;
      }

      private void RestartStreams(DeviceMetadataConfiguration configuration)
      {
         configuration.MetadataItems.ForEach(i => metadataDeviceService.RestartStream(i));
      }
   }
}
