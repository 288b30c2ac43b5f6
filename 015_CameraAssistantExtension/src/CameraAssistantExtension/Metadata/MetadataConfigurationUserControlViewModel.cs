/*
 * Loads the cameras known to the VMS into a sorted, searchable list, then fills in each camera's
 * metadata settings and analytics capabilities. In design mode, or when no `EnvironmentManager`
 * exists, the constructor shows two placeholder cameras instead. Otherwise `InitAsync` finds the
 * devices, reporting progress through `Report`, reads their states, sorts them and binds them
 * through `Init`. It then runs two loads side by side: VMS metadata settings on a background
 * thread, and camera capabilities through a shared device-data cache. Capabilities come from each
 * metadata producer's sample frame XML, where every appearance or behaviour element present adds a
 * flag. Per-device commands created here can later re-read the settings and force a fresh
 * capability query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using Telvonex.OptimizerCommon.Metadata.Configuration;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Persistence.DeviceData;
using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;
using Telvonex.OptimizerCommon.Properties;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.OptimizerCommon.Vapix.ApiDiscovery;
using Telvonex.OptimizerCommon.Vapix.Metadata;
using Telvonex.SearchAgents.Configuration;
using CommunityToolkit.Mvvm.Input;
using Telvonex.LoggerRegistryConfig;
using VideoOS.ConfigurationAPI;
using Log = Telvonex.LoggerRegistryConfig.Log;
using Resources = CameraAssistantExtension.Properties.Resources;
using VideoOS.Platform;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;

namespace CameraAssistantExtension.Metadata
{
    internal class MetadataConfigurationUserControlViewModel : INotifyPropertyChanged, IProgress<double>
    {
        /// <summary>
        /// Producer whose video channels decide whether consolidated metadata is on; it is skipped
        /// when sample frames are analyzed.
        /// </summary>
        [Localizable(false)]
        private const string ConsolidatedMetadataProducer = "AnalyticsObjectDescription";

        /// <summary>
        /// Stays null on the placeholder path, because the constructor returns before assigning it.
        /// </summary>
        private readonly IMetadataDeviceService metadataDeviceService;
        /// <summary>
        /// Its `View` is what the UI binds to and what carries the search filter set in `Init`.
        /// </summary>
        readonly CollectionViewSource deviceCollectionViewSource = new CollectionViewSource();
        /// <summary>
        /// Built once and reused for every producer's sample frame.
        /// </summary>
        readonly XmlSerializer sampleFrameSerializer = new XmlSerializer(typeof(SampleFrame));

        private ICollectionView deviceViewModels;
        private bool isLoaded;
        private string loadingText;
        private string searchText = string.Empty;

        /// <summary>
        /// Passed as the maximum age to the cache lookup; when that lookup fails, the camera is
        /// queried again if it is online.
        /// </summary>
        private static TimeSpan maxCacheValueAge = TimeSpan.FromDays(30);

        public MetadataConfigurationUserControlViewModel()
        {
            // The designer cannot reach a VMS, so two fake cameras are shown as already loaded and
            // no device service is created.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject())
                || EnvironmentManager.Instance == null)
            {
                Init(new List<DeviceMetadataConfigurationViewModel>
                {
                    new DeviceMetadataConfigurationViewModel(CreateDummyDevice("Camera 1")),
                    new DeviceMetadataConfigurationViewModel(CreateDummyDevice("Camera 2"))
                });
                IsLoaded = true;
                return;
            }

            metadataDeviceService = new MetadataDeviceService(EnvironmentManager.Instance.MasterSite.ServerId);

            // Not awaited; the returned task is handed to the tracker under this label.
            InitAsync().Track(Tracker.Instance, "Init metadata device configuration");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICollectionView DeviceViewModels
        {
            // Set once by `Init`; raising the change lets the bound list pick up the new view.
            get => deviceViewModels;
            set
            {
                deviceViewModels = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DeviceViewModels)));
            }
        }

        public bool IsLoaded
        {
            get => isLoaded;
            set
            {
                isLoaded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLoaded)));
            }
        }

        public string LoadingText
        {
            get => loadingText;
            set
            {
                loadingText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LoadingText)));
            }
        }

        public string SearchText
        {
            // The setter calls `Refresh` on `DeviceViewModels`, so `Init` must have run before
            // `SearchText` is set.
            get => searchText;
            set
            {
                searchText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SearchText)));
                DeviceViewModels.Refresh();
            }
        }

        /// <summary>
        /// Progress callback from the device finder, which receives this instance; the fraction is
        /// truncated to a whole percent, e.g. 0.427 becomes 42.
        /// </summary>
        public void Report(double value)
        {
            LoadingText = string.Format(Resources.MetadataConfigurationLoadingText, (int)(value * 100));
        }

        /// <summary>
        /// ORs one flag for each element found on any object in the list; null objects are passed
        /// over. For example, one object with Shape and Class plus another with Behaviour.Speed
        /// gives ObjectShape, ObjectTypes and Speed. The caller ensures `ObjectList` is not null.
        /// </summary>
        private static AnalyticsCapabilities GetCapabilities(SampleFrame sampleFrame)
        {
            AnalyticsCapabilities capabilities = AnalyticsCapabilities.None;
            foreach (FrameObject frameObject in sampleFrame.ObjectList)
            {
                Appearance appearance = frameObject?.Appearance;
                Behaviour behaviour = frameObject?.Behaviour;

                if (appearance != null)
                {
                    capabilities |= appearance.Shape != null ? AnalyticsCapabilities.ObjectShape : AnalyticsCapabilities.None;
                    capabilities |= appearance.Class != null ? AnalyticsCapabilities.ObjectTypes : AnalyticsCapabilities.None;
                    capabilities |= appearance.VehicleInfo != null ? AnalyticsCapabilities.VehicleTypes : AnalyticsCapabilities.None;
                    capabilities |= appearance.Color != null ? AnalyticsCapabilities.VehicleColors : AnalyticsCapabilities.None;
                    capabilities |= appearance.HumanBody != null ? AnalyticsCapabilities.ClothingColors : AnalyticsCapabilities.None;
                    capabilities |= appearance.LicensePlateInfo != null ? AnalyticsCapabilities.LicensePlateInfo : AnalyticsCapabilities.None;
                }

                if (behaviour != null)
                {
                    capabilities |= behaviour.Speed != null ? AnalyticsCapabilities.Speed : AnalyticsCapabilities.None;
                }
            }

            return capabilities;
        }

        private async Task InitAsync()
        {
            try
            {
                // Keeps the list hidden while loading, so the user sees `LoadingText` instead.
                IsLoaded = false;

                DeviceFinder2Settings deviceFinderSettings = new DeviceFinder2Settings(new List<string> {"Camera"}, true, false);
                DeviceFinder2 deviceFinder = new DeviceFinder2(deviceFinderSettings);
                // Passing this instance as the progress sink is what drives the percentage in
                // `LoadingText`.
                IList<Device> deviceList = await deviceFinder.FindAllAsync(CancellationToken.None, this);;

                // With no cameras, the message replaces the progress text and `IsLoaded` stays
                // false.
                if (deviceList.Count == 0)
                {
                    LoadingText = Resources.MetadataConfigurationLoadingNoDevices;
                    return;
                }

                var deviceViewModels = CreateDeviceViewModels(deviceList);

                List<DeviceState> states = await DeviceStateService.Instance.GetStatesAsync(deviceList);
                deviceViewModels.ForEach(m =>
                {
                    // A device with no matching state gets null. Null or Unknown status means no
                    // state, which also makes the device disabled and offline. Online requires
                    // both enabled and status OK.
                    DeviceState state = states.FirstOrDefault(s => s.Device == m.Device);
                    m.HasDeviceState = state is {DeviceStatus: not DeviceStatus.Unknown};
                    m.IsEnabled = m.HasDeviceState && !state.IsDisabled;
                    m.IsOnline = m.IsEnabled && state.DeviceStatus == DeviceStatus.OK;
                });

                // Online devices come first, then devices without state ahead of those with one,
                // then by name. For example, offline A with state, online B and stateless C sort
                // as B, C, A.
                deviceViewModels.Sort((m1, m2) =>
                {
                    if (m1.IsOnline != m2.IsOnline) return m1.IsOnline ? -1 : 1;
                    if (m1.HasDeviceState != m2.HasDeviceState) return !m1.HasDeviceState ? -1 : 1;
                    return m1.Device.Name.CompareTo(m2.Device.Name);
                });

                // The view must exist before `IsLoaded` reveals the list.
                Init(deviceViewModels);
                IsLoaded = true;

                // The commands must exist before the settings loop runs, since that loop notifies
                // them.
                deviceViewModels.ForEach(deviceViewModel => SetDeviceViewModelCommands(deviceViewModel));

                // Settings run on the thread pool while capabilities run on the current context;
                // both must finish before the load is tracked.
                await Task.WhenAll(UpdateVmsDeviceMetadataSettingsAsync(deviceViewModels), UpdateMetadataCapabilitiesAsync(deviceViewModels));

                Tracker.Instance.TrackEvent("Metadata Configuration Loaded", "DeviceCount", deviceList.Count);
            }
            catch (Exception ex)
            {
                // Timeouts and `MIPException` only show the error text. Any other exception also
                // shows it, then propagates to the tracked task. `IsLoaded` keeps whatever value
                // it had when the failure happened.
                LoadingText = Resources.MetadataConfigurationLoadingError;

                if (ex is not (TimeoutException or MIPException))
                {
                    throw;
                }
            }

        }

        /// <summary>
        /// One view model per device, in the finder's order.
        /// </summary>
        private List<DeviceMetadataConfigurationViewModel> CreateDeviceViewModels(IList<Device> deviceList)
        {
            List<DeviceMetadataConfigurationViewModel> deviceViewModels = new List<DeviceMetadataConfigurationViewModel>();
            deviceList.ToList().ForEach(d =>
            {
                deviceViewModels.Add(new DeviceMetadataConfigurationViewModel(d));
            });
            return deviceViewModels;
        }

        private Task UpdateVmsDeviceMetadataSettingsAsync(List<DeviceMetadataConfigurationViewModel> deviceViewModels)
        {
            // Each device is handled in its own try block, so one failing device is logged and the
            // rest still load. Notifying the commands' `CanExecute` changes is queued on the UI
            // dispatcher, because this loop runs off the UI thread.
            return Task.Run(() =>
            {
                foreach (DeviceMetadataConfigurationViewModel viewModel in deviceViewModels)
                {
                    try
                    {
                        SetVmsDeviceDataSettings(viewModel);
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            viewModel.ToggleAnalyticsSettingCommand.NotifyCanExecuteChanged();
                            viewModel.ToggleEventSettingCommand.NotifyCanExecuteChanged();
                        }));
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Failed to get VMS device metadata settings" + viewModel.Device.Name + ". " + ex.Message);
                    }
                }
            });
        }

        private async Task UpdateMetadataCapabilitiesAsync(List<DeviceMetadataConfigurationViewModel> deviceViewModels)
        {
            // The shared cache is initialized once here. Devices are then queried one at a time.
            await DeviceDataCacheManager.MetadataInfo.InitAsync();

            try
            {
                foreach(DeviceMetadataConfigurationViewModel viewModel in deviceViewModels)
                {
                    await UpdateMetadataCapabilityAsync(viewModel, DeviceDataCacheManager.MetadataInfo);
                }
            }
            finally
            {
                // Flushes whatever was cached even if a device throws; that exception still
                // reaches `InitAsync`.
                await DeviceDataCacheManager.MetadataInfo.FlushAsync();
            }
        }

        private void SetDeviceViewModelCommands(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            // Both toggle factories share the one device service.
            EventSettingCommandFactory eventSettingCommandFactory = new EventSettingCommandFactory(metadataDeviceService);
            deviceViewModel.ToggleEventSettingCommand = eventSettingCommandFactory.CreateToggleCommand();
            AnalyticsSettingCommandFactory analyticsCommandFactory = new AnalyticsSettingCommandFactory(metadataDeviceService);
            deviceViewModel.ToggleAnalyticsSettingCommand = analyticsCommandFactory.CreateToggleCommand();

            // Uses the command parameter rather than the captured view model. It re-reads VMS
            // settings, bypasses the cache with a forced query, then persists the new cache entry.
            deviceViewModel.UpdateConfigurationCommand = new AsyncRelayCommand<DeviceMetadataConfigurationViewModel>(async viewModelParameter =>
            {
                IDeviceDataCacheService<MetadataConfiguration> cache = DeviceDataCacheManager.MetadataInfo;
                SetVmsDeviceDataSettings(viewModelParameter);
                await UpdateMetadataCapabilityAsync(viewModelParameter, cache, true);
                await cache.FlushAsync();
            });
        }

        private void SetVmsDeviceDataSettings(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            // The device's `UserData` is cast to `ConfigurationItem`. The three flags below are
            // derived from the items read here, so the items must be set first.
            deviceViewModel.MetadataItems = metadataDeviceService.GetMetadataConfigurationItems((ConfigurationItem)deviceViewModel.Device.UserData);
            deviceViewModel.IsMetadataDeviceEnabled = IsMetadataDeviceEnabled(deviceViewModel);
            deviceViewModel.IsAnalyticsDataEnabled = IsAnalyticsDataEnabled(deviceViewModel);
            deviceViewModel.IsEventDataEnabled = IsEventsDataEnabled(deviceViewModel);
        }

        private async Task UpdateMetadataCapabilityAsync(DeviceMetadataConfigurationViewModel deviceViewModel, IDeviceDataCacheService<MetadataConfiguration> deviceCache, bool forceUpdate = false)
        {
            // Without a camera FQID nothing is queried, and no consolidated toggle command is
            // created.
            if (deviceViewModel.Device.CameraFqid == null)
            {
                return;
            }

            FQID cameraFqid = deviceViewModel.Device.CameraFqid;

            // Device logging is turned off for these queries.
            DriverCommandSender driverCommandSender = new DriverCommandSender(cameraFqid) {LoggingEnabled = false};
            IApiDiscoveryService apiDiscoveryService = new ApiDiscoveryService(driverCommandSender);
            IMetadataProducerConfiguration metadataConfiguration = new MetadataProducerConfiguration(apiDiscoveryService);
            IConsolidatedMetadataConfiguration consolidatedMetadataConfiguration = new ConsolidatedMetadataConfiguration(apiDiscoveryService);

            MetadataConfiguration metadataConfig;
            // A cache hit wins unless forced. A miss is queried only when forced or online.
            // Otherwise an empty configuration yields no capabilities, e.g. an offline camera
            // never cached before.
            if (!forceUpdate && deviceCache.TryGetData(cameraFqid, maxCacheValueAge, out IDeviceData<MetadataConfiguration> deviceData))
            {
                metadataConfig = deviceData.Value;
            }
            else if (forceUpdate || deviceViewModel.IsOnline)
            {
                metadataConfig = await RequestMetadataConfigurationAsync(deviceViewModel.Device.Name, metadataConfiguration, consolidatedMetadataConfiguration);

                // Cached even when the query failed, because `RequestMetadataConfigurationAsync`
                // then returns defaults.
                deviceCache.SetData(cameraFqid, metadataConfig);

                // Finding any capability proves the camera responded, so the state-based flags are
                // overridden to online.
                if (metadataConfig.Capabilities.All != AnalyticsCapabilities.None)
                {
                    deviceViewModel.HasDeviceState = deviceViewModel.IsEnabled = deviceViewModel.IsOnline = true;
                }
            }
            else
            {
                metadataConfig = new MetadataConfiguration();
            }

            deviceViewModel.AllCapabilities = metadataConfig.Capabilities.All;
            deviceViewModel.EnabledCapabilities = metadataConfig.Capabilities.Enabled;
            // Reported as enabled only when it is also supported.
            deviceViewModel.IsConsolidatedMetadataEnabled = metadataConfig.IsConsolidatedMetadataSupported && metadataConfig.IsConsolidatedMetadataEnabled;
            deviceViewModel.IsConsolidatedMetadataSupported = metadataConfig.IsConsolidatedMetadataSupported;
            // Rebuilt on every call and bound to this camera's FQID.
            ConsolidatedMetadataCommandFactory consolidatedMetadataCommandFactory = new ConsolidatedMetadataCommandFactory(cameraFqid, metadataDeviceService, consolidatedMetadataConfiguration);
            deviceViewModel.ToggleConsolidatedMetadataCommand = consolidatedMetadataCommandFactory.CreateToggleCommand();
        }

        /// <summary>
        /// Runs the three queries in order. An exception stops the remaining ones and leaves their
        /// fields at default. `NotImplementedException` is returned quietly without logging.
        /// </summary>
        private async Task<MetadataConfiguration> RequestMetadataConfigurationAsync(string deviceName, IMetadataProducerConfiguration metadataProducerConfiguration, IConsolidatedMetadataConfiguration consolidatedMetadataConfiguration)
        {
            MetadataConfiguration metadataConfiguration = new MetadataConfiguration();

            try
            {
                metadataConfiguration.Capabilities = await UpdateAnalyticsCapabilitiesAsync(deviceName, metadataProducerConfiguration);
                metadataConfiguration.IsConsolidatedMetadataSupported = await consolidatedMetadataConfiguration.IsSupportedAsync();
                metadataConfiguration.IsConsolidatedMetadataEnabled = await consolidatedMetadataConfiguration.IsEnabledAsync();
            }
            catch(Exception ex)
            {
                if(ex is not NotImplementedException)
                {
                    Log.Error("Failed to update metadata capabilities for " + deviceName + ". " + ex.Message);
                }
            }

            return metadataConfiguration;
        }

        /// <summary>
        /// Returns the default state when the producer API is unsupported or the device answers
        /// ResourceNotFound. Any other exception is rethrown to the caller.
        /// </summary>
        private async Task<AnalyticsCapabilitiesState> UpdateAnalyticsCapabilitiesAsync(string deviceName, IMetadataProducerConfiguration metadataProducerConfiguration)
        {
            try
            {
                if (await metadataProducerConfiguration.IsSupportedAsync())
                {
                    AnalyticsCapabilities allCapabilities = AnalyticsCapabilities.None;
                    AnalyticsCapabilities enabledCapabilities = AnalyticsCapabilities.None;

                    bool isConsolidatedMetadataEnabled = false;
                    foreach (MetadataProducer producer in await metadataProducerConfiguration.ListAsync(true))
                    {
                        // The consolidated producer contributes no flags of its own; it only sets
                        // whether consolidated metadata is on.
                        AnalyticsCapabilities producerCapabilities = AnalyticsCapabilities.None;

                        if (producer.Name == ConsolidatedMetadataProducer)
                            isConsolidatedMetadataEnabled = producer.VideoChannels.Any(c => c.Enabled);
                        else
                        {
                            string sampleFrameXml = producer.SampleFrameXML;
                            if (sampleFrameXml != null)
                            {
                                producerCapabilities = AnalyzeSampleFrame(sampleFrameXml);
                            }
                        }

                        allCapabilities |= producerCapabilities;
                        // A producer's flags count as enabled only if every video channel is
                        // enabled; a producer with no channels passes this test.
                        if (producer.VideoChannels.All(c => c.Enabled))
                        {
                            enabledCapabilities |= producerCapabilities;
                        }
                    }

                    // When consolidated metadata is on, LicensePlateInfo is dropped and everything
                    // left counts as enabled. For example, ObjectTypes plus LicensePlateInfo
                    // becomes ObjectTypes for both values.
                    if (isConsolidatedMetadataEnabled)
                    {
                        allCapabilities &= ~AnalyticsCapabilities.LicensePlateInfo;
                        enabledCapabilities = allCapabilities;
                    }

                    return new AnalyticsCapabilitiesState(allCapabilities, enabledCapabilities);
                }
            }
            catch (DriverCommandException ex) when (ex.ResponseStatus == ResponseStatus.ResourceNotFound)
            {
                Log.Error("Failed to update metadata features for " + deviceName + ". " + ex.Message);
            }
            catch
            {
                throw;
            }
            return new AnalyticsCapabilitiesState();
        }

        /// <summary>
        /// A null result or missing object list yields None, and so does any parse failure, which
        /// is logged.
        /// </summary>
        private AnalyticsCapabilities AnalyzeSampleFrame(string sampleFrameXml)
        {
            AnalyticsCapabilities capabilities = AnalyticsCapabilities.None;
            try
            {
                using XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(sampleFrameXml)) { XmlResolver = null };
                SampleFrame sampleFrame = (SampleFrame)sampleFrameSerializer.Deserialize(reader);
                if (sampleFrame?.ObjectList != null)
                {
                    capabilities = GetCapabilities(sampleFrame);
                }
            }
            catch(Exception e)
            {
                Log.Error("Failed to analyze sample frame. " + e.Message);
            }
            return capabilities;
        }

        private bool IsMetadataDeviceEnabled(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            // False when the device has no metadata items.
            return deviceViewModel.MetadataItems.Any(i => i.EnableProperty.Enabled);
        }

        private bool? IsAnalyticsDataEnabled(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            // `All` over an empty item list gives true, and the result is never actually null.
            return deviceViewModel.MetadataItems.All(i => metadataDeviceService.IsAnalyticsDataEnabled(i));
        }

        private bool? IsEventsDataEnabled(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            return deviceViewModel.MetadataItems.All(i => metadataDeviceService.IsEventsDataEnabled(i));
        }

        private void Init(List<DeviceMetadataConfigurationViewModel> deviceViewModels)
        {
            // The source must be set before `View` exists to take the filter.
            deviceCollectionViewSource.Source = deviceViewModels;
            deviceCollectionViewSource.View.Filter = o => Filter(o as DeviceMetadataConfigurationViewModel);
            DeviceViewModels = deviceCollectionViewSource.View;
        }

        private bool Filter(DeviceMetadataConfigurationViewModel deviceViewModel)
        {
            // An empty search shows every device.
            if (string.IsNullOrEmpty(SearchText))
            {
                return true;
            }

            // A device is shown when its name, model or host contains the search text.
            return IsMatchingFilter(deviceViewModel.Device.Name)
                || IsMatchingFilter(deviceViewModel.Device.Model)
                || IsMatchingFilter(deviceViewModel.Device.Host);
        }

        private bool IsMatchingFilter(string parameter)
        {
            // Case does not matter, e.g. "axis" matches the model "AXIS P1375".
            return parameter.IndexOf(SearchText.ToLowerInvariant(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Builds a generic device with empty addresses and ports 80 and 443, used only by the
        /// placeholder list.
        /// </summary>
        private Device CreateDummyDevice(string name)
        {
            return new Device(name, name, DeviceType.Generic, string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty, string.Empty, string.Empty, 80, 443, null, new List<FolderData>(),
                null, null, null, false, null);
        }
    }
}
