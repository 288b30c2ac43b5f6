/*
 * Flips a device's analytics data setting on a worker thread. It applies the inverted value to
 * every metadata item through the service, then stores the value, logs it and tracks the change.
 * On any exception it puts the previous value back and logs the error.
 */
using System;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Configuration;

namespace CameraAssistantExtension.Metadata
{
   internal class ToggleAnalyticsSettingCommand : LongRunningCommand<DeviceMetadataConfiguration>
   {
      private readonly IMetadataDeviceService metadataDeviceService;

      public ToggleAnalyticsSettingCommand(IMetadataDeviceService metadataDeviceService)
      {
         this.metadataDeviceService = metadataDeviceService;
      }

      public override bool CanExecute(object parameter)
      {
         if (base.CanExecute(parameter))
         {
            DeviceMetadataConfiguration currentConfiguration = parameter as DeviceMetadataConfiguration;
            // The run casts the nullable flag to bool, so an unknown state must be refused here.
            return currentConfiguration.IsAnalyticsDataEnabled != null;
         }

         return false;
      }

      public override async Task RunCommandAsync(DeviceMetadataConfiguration configuration)
      {
         await Task.Run(() =>
         {
            // The cast is outside the try, so it relies on CanExecute having rejected null.
            bool isAnalyticsDataEnabled = (bool)configuration.IsAnalyticsDataEnabled;
            bool newValue = !isAnalyticsDataEnabled;

            try
            {
               configuration.MetadataItems.ForEach(m => metadataDeviceService.ConfigureAnalyticsSupport(m, newValue));
               configuration.IsAnalyticsDataEnabled = newValue;
               Log.Debug($"Analytics setting set to {newValue} for {configuration.Device.Name}");

               Tracker.Instance.TrackEvent("Metadata Analytics Data Setting Changed", "Enabled", newValue.ToString());
            }
            catch (Exception ex)
            {
               // Only the flag is restored; items the loop had already reached are not
               // reconfigured here.
               configuration.IsAnalyticsDataEnabled = isAnalyticsDataEnabled;
               Log.Error($"Toggle analytics setting failed for {configuration.Device.Name}: {ex.Message}");
            }
         });
      }
   }
}
