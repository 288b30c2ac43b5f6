using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SecureEntry.Management.UI.Util;
using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    /// <summary>
    /// View model for management tab
    /// </summary>
    internal class ManagementVM : ObservableObject, ITabControlItem
    {
        private readonly IDeviceManagementService deviceManagementService;
        private readonly ManagementOverlayVM managementOverlayVM;

        public ObservableCollection<SecureEntryDeviceModel> AllDevices { get; private set; } = new ObservableCollection<SecureEntryDeviceModel>();

        private string searchText;
        private CollectionViewSource deviceCollectionViewSource = new CollectionViewSource();
        private ICollectionView devicesView;
        private bool initialized = false;

        private bool isTabEnabled;
        private OverlayVM overlayVM;
        private bool isSelected;
        private TimeSpan refreshDeviceListInterval = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Raised with the serial numbers of all listed devices when the device list is refreshed or a device is removed
        /// </summary>
        public event EventHandler<SyncRequestedEventArgs> SyncRequested;

        /// <summary>
        /// Raised with the total number of configurable doors each time the device list is refreshed
        /// </summary>
        public event EventHandler<LicenseEstimationUpdatedEventArgs> LicenseEstimationUpdated;

        public ManagementVM() : this(new NullDeviceManagementService())
        {
        }

        public ManagementVM(IDeviceManagementService deviceManagementService)
        {
            this.deviceManagementService = deviceManagementService;
            managementOverlayVM = new ManagementOverlayVM(deviceManagementService);
            managementOverlayVM.PropertyChanged += ManagementOverlayVM_PropertyChanged;
            OverlayVM = managementOverlayVM;
        }

        /// <summary>
        /// Title of the tab
        /// </summary>
        public string Title => string.Format("{0} ({1})", Resources.SecureEntryDeviceManagementTabManagementTitle, AllDevices.Count);

        /// <summary>
        /// Whether the tab is enabled or disabled
        /// </summary>
        public bool IsEnabled
        {
            get => isTabEnabled;
            set => SetProperty(ref isTabEnabled, value);
        }

        /// <summary>
        /// Whether the tab is currently visible
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                SetProperty(ref isSelected, value);
                if (value)
                {
                    if (initialized)
                    {
                        // Refreshes only after Init has run, because before that DevicesView is
                        // null and no device list has been loaded yet.
                        RefreshGlobalDeviceListAsync(CancellationToken.None).Track(Tracker.Instance, "Manually Refresh Global Device List");
                    }
                }
            }
        }

        /// <summary>
        /// The currently active overlay, if there is a currently active overlay
        /// </summary>
        public OverlayVM OverlayVM
        {
            get => overlayVM;
            set => SetProperty(ref overlayVM, value);
        }

        /// <summary>
        /// Filtered version of the list of devices to view
        /// </summary>
        public ICollectionView DevicesView
        {
            get => devicesView;
            set => SetProperty(ref devicesView, value);
        }

        #region Commands
        /// <summary>
        /// Text to filter devices list
        /// </summary>
        public string SearchText
        {
            get => searchText;
            set
            {
                SetProperty(ref searchText, value);

                //ensure filter state cannot be persisted if search text field value changes
                foreach (SecureEntryDeviceModel device in AllDevices)
                {
                    device.IsSelected = false;
                }
                DevicesView.Refresh();
            }
        }

        /// <summary>
        /// Select all devices filtered in view
        /// </summary>
        public ICommand SelectAllCommand => new RelayCommand(() =>
        {
            try
            {
                bool isFilterSelected;
                bool? isAllSelected = IsAllSelected;
                // True only when every visible device is selected. A partial (null) or empty
                // selection counts as not selected, so the next click selects all visible devices.
                isFilterSelected = isAllSelected.HasValue && isAllSelected.GetValueOrDefault();
                foreach (SecureEntryDeviceModel device in GetViewedSecureEntryDevices())
                {
                    device.IsSelected = !isFilterSelected;
                }
                OnPropertyChanged(nameof(IsAllSelected));
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        });

        /// <summary>
        /// Whether select all devices is checked
        /// </summary>
        public bool? IsAllSelected
        {
            get
            {
                var availableDevices = GetViewedSecureEntryDevices();
                if (availableDevices.Any(dc => dc.IsSelected))
                {
                    if (availableDevices.All(dc => dc.IsSelected))
                    {
                        return true;
                    }
                    return null;
                }
                return false;
            }
        }

        /// <summary>
        /// Clears contents of search field
        /// </summary>
        public ICommand ClearSearchCommand => new RelayCommand(() =>
        {
            try
            {
                SearchText = null;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        });

        /// <summary>
        /// Start the process of adding a new device
        /// </summary>
        public ICommand StartAddCommand => new RelayCommand(() =>
        {
            try
            {
                managementOverlayVM.InitForm(null);
                OverlayVM = managementOverlayVM;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        });

        /// <summary>
        /// Start the process of editing a device, if an existing device is selected
        /// </summary>
        public ICommand StartEditCommand => new RelayCommand(() =>
        {
            try
            {
                // Edits the first selected device across the whole list, not just the filtered
                // view. IsEditEnabled allows this only when exactly one device is selected.
                managementOverlayVM.InitForm(AllDevices.FirstOrDefault(dc => dc.IsSelected));
                OverlayVM = managementOverlayVM;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        });

        /// <summary>
        /// Whether edit function is enabled
        /// </summary>
        public bool IsEditEnabled => AllDevices.Count(dc => dc.IsSelected) == 1;

        /// <summary>
        /// Start the process of deleting the selected device(s), if any are selected
        /// </summary>
        public ICommand StartDeleteDevicesCommand => new RelayCommand(() =>
        {
            try
            {
                var confirmOverlay = new ConfirmOverlayVM
                {
                    Title = Resources.SecureEntryDeviceManagementDeletePromptTitle,
                    Show = true,
                    Message = String.Format(Resources.SecureEntryDeviceManagementDeletePromptMessage, SelectedDevices)
                };
                confirmOverlay.OnConfirm += (object o, EventArgs e) => {
                    Tracker.Instance.TrackEvent("Secure Entry Device Delete");
                    // This task is not awaited, so the confirm handler returns before the deletes
                    // finish.
                    DeleteSelectedDevicesAsync().Track(Tracker.Instance, "Secure Entry Device Delete");
                    };

                OverlayVM = confirmOverlay;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        });

        /// <summary>
        /// Whether delete function is enabled
        /// </summary>
        public bool IsDeleteEnabled => AllDevices.Count(dc => dc.IsSelected) > 0;

        /// <summary>
        /// Number of devices selected, if any
        /// </summary>
        public int SelectedDevices => AllDevices.Count(dc => dc.IsSelected);
        #endregion Commands

        /// <summary>
        /// Initializes the view model
        /// </summary>
        /// <param name="deviceViewModels">List of device view models to use as initial value</param>
        /// <param name="ct">Optional cancellaion token</param>
        public void Init(List<SecureEntryDeviceModel> deviceViewModels, CancellationToken ct = default)
        {
            deviceViewModels.ForEach(dvm => dvm.PropertyChanged += SecureEntryDeviceModelPropertyUpdated);
            deviceViewModels.ForEach(dvm => AllDevices.Add(dvm));

            deviceCollectionViewSource.Source = AllDevices;
            // Every item passes the filter while SearchText is null or empty. Otherwise an item
            // passes when its name, serial number, model or host contains the text, ignoring case.
            deviceCollectionViewSource.View.Filter = o => Filter(o as SecureEntryDeviceModel);

            DevicesView = deviceCollectionViewSource.View;

            // This loop is not awaited. It keeps running until ct is cancelled, so with the
            // default token it runs for the lifetime of the view model.
            AutoRefreshGlobalDeviceListAsync(ct).Track(Tracker.Instance, "Update device states");

            // Set only after the view and the auto-refresh loop exist. Selecting the tab or
            // closing the overlay before this point would refresh against a null DevicesView.
            initialized = true;
        }

        /// <summary>
        /// Sends commands to delete all currently selected devices
        /// </summary>
        private async Task DeleteSelectedDevicesAsync()
        {
            // The selection is copied first because RemoveDeviceFromList changes AllDevices while
            // the removal loop runs.
            var selectedDevices = AllDevices.Where(dc => dc.IsSelected).ToList();
            foreach (SecureEntryDeviceModel device in selectedDevices)
            {
                try
                {
                    // A failed delete is logged and the loop moves on, so one device failing does
                    // not stop the others.
                    await deviceManagementService.DeleteAsync(device.Id);
                }
                catch (SecureEntryDeviceManagementException ex)
                {
                    Log.Error("Error removing device", ex);
                }
            }

            // Every selected device is dropped from the list, even if its delete failed. A device
            // that still exists on the server returns on the next refresh.
            foreach (SecureEntryDeviceModel device in selectedDevices)
            {
                RemoveDeviceFromList(device);
            }
            RaiseSelectedStateUpdatedProperties();
        }

        /// <summary>
        /// Routinely try to refresh the device list and updating the existing or adding new devices
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Task awaiting cancellation of the cancellation token</returns>
        private async Task AutoRefreshGlobalDeviceListAsync(CancellationToken ct)
        {
            // Counts consecutive failures so that only the first failure in a run is logged. A
            // successful refresh resets the count.
            int errorCount = 0;
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    try
                    {
                        await RefreshGlobalDeviceListAsync(ct);
                        errorCount = 0;
                    }
                    catch (OperationCanceledException)
                    {
                        // Leaves the loop on cancellation. Exceptions other than the two caught
                        // here stop the loop, and the fault goes to Track.
                        break;
                    }
                    catch (SecureEntryDeviceManagementException ex)
                    {
                        if (errorCount == 0)
                        {
                            Log.Error("Could not refresh Secure Entry devices", ex);
                        }
                        errorCount++;
                    }
                }
                finally { await Task.Delay(refreshDeviceListInterval, ct); }
            }
        }

        /// <summary>
        /// Retrieves all currently registered devices and updates the device model list accordingly
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <returns>Task</returns>
        private async Task RefreshGlobalDeviceListAsync(CancellationToken ct)
        {
            List<DeviceResourceComplete> fetchedDevices = await deviceManagementService.GetAllAsync(ct);
            // Works on a snapshot because RemoveDeviceFromList changes AllDevices while the first
            // loop runs.
            List<SecureEntryDeviceModel> deviceModelList = new List<SecureEntryDeviceModel>(AllDevices);

            foreach (SecureEntryDeviceModel deviceModel in deviceModelList)
            {
                // Devices are matched by Id. A model whose Id is no longer returned by the service
                // is removed.
                if (!fetchedDevices.Any(fd => fd.Id.Equals(deviceModel.Id)))
                {
                    RemoveDeviceFromList(deviceModel);
                }


            }

            foreach (DeviceResourceComplete fetchedDevice in fetchedDevices)
            {
                // The lookup uses the pre-refresh snapshot. A fetched Id that appears twice is
                // therefore added twice, and a removed model is never matched again.
                SecureEntryDeviceModel deviceModel = deviceModelList.FirstOrDefault(d => d.Id.Equals(fetchedDevice.Id));
                if (deviceModel == null)
                {
                    AddFetchedDeviceToList(fetchedDevice);
                }
                else
                {
                    SetDeviceModelProperties(fetchedDevice, deviceModel);
                }
            }
            RaiseSelectedStateUpdatedProperties();
            OnPropertyChanged(nameof(Title));
            // The licence estimate sums ConfigurableDoors over the fetched list. For example,
            // devices with 2, 1 and 4 doors report 7.
            LicenseEstimationUpdated?.Invoke(this, new LicenseEstimationUpdatedEventArgs(fetchedDevices.Sum(d => d.ConfigurableDoors)));
            // This is raised after every refresh, even when nothing changed, and also from each
            // removal, so one refresh can raise it several times.
            SyncRequested?.Invoke(this, new SyncRequestedEventArgs(AllDevices.Select(d => d.SerialNumber)));
        }

        /// <summary>
        /// Adds a fetched device to the device list model
        /// </summary>
        /// <param name="device">Fetched device</param>
        private void AddFetchedDeviceToList(DeviceResourceComplete device)
        {
            var newModel = new SecureEntryDeviceModel();
            SetDeviceModelProperties(device, newModel);
            newModel.PropertyChanged += SecureEntryDeviceModelPropertyUpdated;
            AllDevices.Add(newModel);
        }

        /// <summary>
        /// Removes the given device model from the device model list
        /// </summary>
        /// <param name="deviceModel">Device to remove</param>
        private void RemoveDeviceFromList(SecureEntryDeviceModel deviceModel)
        {
            // Unhooks the handler so a removed model can no longer raise the selection-dependent
            // properties on this view model.
            deviceModel.PropertyChanged -= SecureEntryDeviceModelPropertyUpdated;
            AllDevices.Remove(deviceModel);
            OnPropertyChanged(nameof(Title));
            SyncRequested?.Invoke(this, new SyncRequestedEventArgs(AllDevices.Select(d => d.SerialNumber)));
        }

        /// <summary>
        /// Sets the given device model's properties from the given fetched device
        /// </summary>
        /// <param name="fetchedDevice">Fetched device to update from</param>
        /// <param name="deviceModel">Device model to update</param>
        private void SetDeviceModelProperties(DeviceResourceComplete fetchedDevice, SecureEntryDeviceModel deviceModel)
        {
            deviceModel.Id = fetchedDevice.Id;
            deviceModel.DefaultViewEtag = fetchedDevice.DefaultViewETag;
            deviceModel.IsOnline = fetchedDevice.Online;
            deviceModel.Host = fetchedDevice.Host;
            deviceModel.SerialNumber = fetchedDevice.SerialNumber;
            deviceModel.Model = fetchedDevice.Model;
            deviceModel.Name = fetchedDevice.Name;
            deviceModel.Firmware = fetchedDevice.FwVersion;
            deviceModel.User = fetchedDevice.User;
            deviceModel.DeviceState = GetDeviceStateFromFetchedDevice(fetchedDevice);
        }

        /// <summary>
        /// Decide the SecureEntryDeviceState based on information fetched from the device
        /// </summary>
        /// <param name="device">Device fetched through https</param>
        private SecureEntryDeviceStates GetDeviceStateFromFetchedDevice(DeviceResourceComplete device)
        {
            // An error takes priority over the online flag. Both flags are checked with
            // DeviceError null first, so the error branch always sees a non-null DeviceError and
            // the final Unknown is never reached.
            if (device.Online && device.DeviceError == null)
            {
                return SecureEntryDeviceStates.Online;
            }
            else if (!device.Online && device.DeviceError == null)
            {
                return SecureEntryDeviceStates.Offline;
            }
            else if (device.DeviceError != null)
            {
                switch(device.DeviceError.Code)
                {
                    // HTTP-style status codes: 404 maps to NotFound, 401 to Unauthorized, and
                    // anything else to Error.
                    case 404:
                        return SecureEntryDeviceStates.NotFound;
                    case 401:
                        return SecureEntryDeviceStates.Unauthorized;
                    default:
                        return SecureEntryDeviceStates.Error;
                }
            }
            return SecureEntryDeviceStates.Unknown;
        }

        /// <summary>
        /// Raise properties that might change due to device model update regardless of context
        /// </summary>
        private void RaiseSelectedStateUpdatedProperties()
        {
            OnPropertyChanged(nameof(IsAllSelected));
            OnPropertyChanged(nameof(IsEditEnabled));
            OnPropertyChanged(nameof(IsDeleteEnabled));
            OnPropertyChanged(nameof(SelectedDevices));
        }

        private void SecureEntryDeviceModelPropertyUpdated(object sender, PropertyChangedEventArgs e)
        {
            if (sender is SecureEntryDeviceModel)
            {
                switch (e.PropertyName)
                {
                    case nameof(SecureEntryDeviceModel.IsSelected):
                        // Only IsSelected changes affect the select-all, edit, delete and count
                        // bindings. Other property changes are ignored.
                        RaiseSelectedStateUpdatedProperties();
                        break;
                }
            }
        }

        private void ManagementOverlayVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ManagementOverlayVM overlay
                && e.PropertyName.Equals(nameof(ManagementOverlayVM.Show))
                && !overlay.Show)
            {
                // Closing the add/edit overlay (Show becomes false) reloads the list so saved
                // changes appear without waiting for the timer.
                RefreshGlobalDeviceListAsync(CancellationToken.None).Track(Tracker.Instance, "Manually Refresh Global Device List");
            }
        }

        #region SearchFilter
        /// <summary>
        /// Used to filter items
        /// </summary>
        /// <param name="deviceModel">Device to filter</param>
        /// <returns>Whether device corresponds to filter or not</returns>
        private bool Filter(SecureEntryDeviceModel deviceModel)
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                return true;
            }

            return IsMatchingFilter(deviceModel.Name) || IsMatchingFilter(deviceModel.SerialNumber)
                || IsMatchingFilter(deviceModel.Model) || IsMatchingFilter(deviceModel.Host);
        }

        /// <summary>
        /// Used to determine whether a property value contains the search text
        /// </summary>
        /// <param name="parameter">Property value to search in</param>
        /// <returns>Whether the property value matches the search text or not</returns>
        private bool IsMatchingFilter(string parameter)
        {
            // The search text is lowercased, but the comparison ignores case anyway. SearchText is
            // non-empty here because Filter checks it first.
            return parameter != null && parameter.IndexOf(SearchText.ToLowerInvariant(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private IEnumerable<SecureEntryDeviceModel> GetViewedSecureEntryDevices()
        {
            // Before Init, DevicesView is null, so this returns an empty list. IsAllSelected then
            // reports false, and select-all changes nothing.
            return DevicesView != null ? DevicesView.Cast<SecureEntryDeviceModel>() : new List<SecureEntryDeviceModel>();
        }
        #endregion SearchFilter
    }
}
