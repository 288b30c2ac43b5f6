/*
 * Flips a device's event data setting on a worker thread. It applies the inverted value to every
 * metadata item through the service, then stores the value, logs it and tracks the change. On any
 * exception it restores the previous value and logs the error.
 */
using System;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Configuration;

namespace CameraAssistantExtension.Metadata
{
   internal class ToggleEventSettingCommand : LongRunningCommand<DeviceMetadataConfiguration>
   {
      private readonly IMetadataDeviceService metadataDeviceService;

      public ToggleEventSettingCommand(IMetadataDeviceService metadataDeviceService)
      {
         this.metadataDeviceService = metadataDeviceService;
      }

      public override bool CanExecute(object parameter)
      {
         if (base.CanExecute(parameter))
         {
            DeviceMetadataConfiguration currentConfiguration = parameter as DeviceMetadataConfiguration;
            // The run casts this nullable flag to bool outside its try, so an unknown state must
            // be refused here.
            return currentConfiguration.IsEventDataEnabled != null;
         }

         return false;
      }

      public override async Task RunCommandAsync(DeviceMetadataConfiguration configuration)
      {
         await Task.Run(() =>
         {
            bool isEventDataEnabled = (bool)configuration.IsEventDataEnabled;
            bool newValue = !isEventDataEnabled;

            try
            {
               configuration.MetadataItems.ForEach(m => metadataDeviceService.ConfigureEventSupport(m, newValue));
               configuration.IsEventDataEnabled = newValue;
               Log.Debug($"Event setting set to {newValue} for {configuration.Device.Name}");

               Tracker.Instance.TrackEvent("Metadata Event Data Setting Changed", "Enabled", newValue.ToString());
            }
            catch (Exception ex)
            {
               // Only the flag is rolled back; items already reached by the loop are not
               // reconfigured here.
               configuration.IsEventDataEnabled = isEventDataEnabled;
               Log.Error($"Toggle event setting failed for {configuration.Device.Name}: {ex.Message}");
            }
         });
      }
   }
}
