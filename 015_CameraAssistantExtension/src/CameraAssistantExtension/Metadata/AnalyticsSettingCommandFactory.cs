/*
 * Builds an async MVVM command that flips the analytics-data setting for one device's metadata
 * configuration. The command's work runs on a thread-pool task. It pushes the inverted flag to
 * every metadata item through the injected device service, stores the flag on the view model, then
 * logs and records a telemetry event.
 */
using System;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Configuration;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.Metadata
{
    internal class AnalyticsSettingCommandFactory
    {
        private readonly IMetadataDeviceService metadataDeviceService;

        public AnalyticsSettingCommandFactory(IMetadataDeviceService metadataDeviceService)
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
                // The old value is captured first so the catch block can put the view model back
                // if configuring any item throws.
                var oldValue = deviceViewModel.IsAnalyticsDataEnabled.Value;
                var newValue = !oldValue;

                try
                {
                    deviceViewModel.MetadataItems.ForEach(m => metadataDeviceService.ConfigureAnalyticsSupport(m, newValue));
                    deviceViewModel.IsAnalyticsDataEnabled = newValue;
                    Log.Debug($"Analytics setting set to {newValue} for {deviceViewModel.Device.Name}");
                    Tracker.Instance.TrackEvent("Metadata Analytics Data Setting Changed", "Enabled", newValue.ToString());
                }
                catch (Exception e)
                {
                    // Only the view-model flag is restored here. The error is logged, not
                    // rethrown, so the command's task still completes normally.
                    deviceViewModel.IsAnalyticsDataEnabled = oldValue;
                    Log.Error("Toggle analytics setting failed for " + deviceViewModel.Device.Name + ": " + e.Message);
                }
            });
        }
    }
}
