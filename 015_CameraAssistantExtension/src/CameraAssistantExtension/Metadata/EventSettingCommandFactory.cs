/*
 * Builds an async command that flips event data support on every metadata item of the device
 * passed in. The work runs on a thread-pool thread. The view model flag is set only after all
 * items are configured. On an exception the flag is set back to its old value and the error is
 * logged rather than rethrown.
 */
using System;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Configuration;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.Metadata
{
    internal class EventSettingCommandFactory
    {
        public EventSettingCommandFactory(IMetadataDeviceService metadataDeviceService)
        {
            this.metadataDeviceService = metadataDeviceService;
        }

        public IAsyncRelayCommand<DeviceMetadataConfigurationViewModel> CreateToggleCommand()
        {
            return new AsyncRelayCommand<DeviceMetadataConfigurationViewModel>(RunCommandAsync);
        }

        private Task RunCommandAsync(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            return Task.Run(() =>
            {
                // Requires both IsEventDataEnabled and MetadataItems to be set on the view model.
                var eventSetting = deviceViewModel.IsEventDataEnabled.Value;
                var newValue = !eventSetting;

                try
                {
                    // Items are configured in list order, so if one throws, the items before it
                    // keep the new value.
                    deviceViewModel.MetadataItems.ForEach(m => metadataDeviceService.ConfigureEventSupport(m, newValue));
                    deviceViewModel.IsEventDataEnabled = newValue;
                    Log.Debug($"Event setting set to {newValue} for {deviceViewModel.Device.Name}");
                    Tracker.Instance.TrackEvent("Metadata Event Data Setting Changed", "Enabled", newValue.ToString());
                }
                catch (Exception ex)
                {
                    deviceViewModel.IsEventDataEnabled = eventSetting;
                    Log.Error($"Toggle event setting failed for {deviceViewModel.Device.Name}: {ex.Message}");
                }
            });
        }

        private readonly IMetadataDeviceService metadataDeviceService;
    }
}
