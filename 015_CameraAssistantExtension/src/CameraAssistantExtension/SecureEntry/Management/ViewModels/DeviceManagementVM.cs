namespace CameraAssistantExtension.SecureEntry.Management.ViewModels
{
    using Telvonex.LoggerRegistryConfig;
    using CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement;
    using CameraAssistantExtension.SecureEntry.Management.UI.Util;
    using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;
    using CommunityToolkit.Mvvm.ComponentModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.ApplicationTracking;
    using System.Windows;
    using System.ComponentModel;
    using VideoOS.Platform;

    /// <summary>
    /// VM class for Secure Entry's Device Management tab. This includes the
    /// device management, device discovery and door license tabs.
    /// </summary>
    internal class DeviceManagementVM : ObservableObject, IDisposable
    {
        /// <summary>
        /// Shared by every fetch this VM starts; cancelled and disposed together in Dispose so late
        /// results are dropped.
        /// </summary>
        private readonly CancellationTokenSource cts;
        private readonly ManagementVM managementVM;
        private readonly DiscoveryVM discoveryVM;
        private readonly DoorLicensesVM doorLicensesVM;
        private readonly IDeviceManagementService deviceManagementService;
        private readonly ISecureEntryLicenseService secureEntryLicenseService;
        private ITabControlItem selectedTab;
        private bool disposedValue;
        private OverlayVM overlayVM;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceManagementVM"/> class for design.
        /// </summary>
        public DeviceManagementVM() : this(new NullDeviceManagementService(), new NullSecureEntryLicenseService())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceManagementVM"/> class.
        /// </summary>
        /// <param name="deviceManagementService">Device management service</param>
        /// <param name="secureEntryLicenseService">Secure Entry license service</param>
        public DeviceManagementVM(IDeviceManagementService deviceManagementService, ISecureEntryLicenseService secureEntryLicenseService)
        {
            this.deviceManagementService = deviceManagementService;
            this.secureEntryLicenseService = secureEntryLicenseService;

            // Device Management Tab
            this.managementVM = new ManagementVM(this.deviceManagementService);
            // The tabs talk to each other only through these handlers, which keeps discovery and
            // door licenses in step with the management tab.
            this.managementVM.SyncRequested += this.ManagementVM_SyncRequested;
            this.managementVM.LicenseEstimationUpdated += this.ManagementVM_LicenseEstimationUpdated;
            this.managementVM.PropertyChanged += this.ManagementVM_PropertyChanged;

            // Device Discovery Tab
            this.discoveryVM = new DiscoveryVM(this.deviceManagementService);
            this.discoveryVM.DevicesAdded += this.DiscoveryVM_DevicesAdded;

            // Door License Tab
            this.doorLicensesVM = new DoorLicensesVM(this.secureEntryLicenseService);

            // All Device Management tabs
            this.DeviceManagementTabs = new List<ITabControlItem>()
            {
                this.managementVM,
                this.discoveryVM,
                this.doorLicensesVM
            };

            // Set default starting tab
            this.SelectedTab = this.managementVM;

            // Device management tab is disabled until the list of devices is initialized
            this.managementVM.IsEnabled = false;
            // Discovery waits for the device list; door licenses wait for the first license
            // estimate, see ManagementVM_LicenseEstimationUpdated.
            this.discoveryVM.IsEnabled = false;
            this.doorLicensesVM.IsEnabled = false;

            // The token source must exist before initialization starts, because the fetch reads
            // its token straight away.
            this.cts = new CancellationTokenSource();
            // Fire and forget: the constructor returns at once and the tabs are enabled later when
            // the fetch completes.
            _ = this.InitDeviceManagementAsync().Track(Tracker.Instance, "Initializing device management");
        }

        // ****
        // OverlayVM
        // ****
        public OverlayVM OverlayVM
        {
            get => this.overlayVM;
            set => this.SetProperty(ref this.overlayVM, value);
        }

        // ****
        // Device Management Tabs
        // ****
        public List<ITabControlItem> DeviceManagementTabs { get; }

        public ITabControlItem SelectedTab
        {
            get => this.selectedTab;
            set
            {
                this.SetProperty(ref this.selectedTab, value);
                // Assumes value is not null; a null tab would throw here after the selection is
                // already stored.
                this.OverlayVM = value.OverlayVM; // Sync overlay when tab is selected
            }
        }

        // ****
        // IDisposable
        // ****
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (this.cts != null)
                    {
                        // Cancel before Dispose so pending fetches see cancellation rather than a
                        // disposed token source.
                        this.cts.Cancel();
                        this.cts.Dispose();
                    }

                    // Only discovery and door licenses are disposed here; the management VM is
                    // only dropped along with this object.
                    this.discoveryVM?.Dispose();
                    this.doorLicensesVM?.Dispose();
                }
                this.disposedValue = true;
            }
        }

        // ******
        // Private Methods
        // ******
        /// <summary>
        /// Fetches all devices and initializes the device management view
        /// </summary>
        private async Task InitDeviceManagementAsync()
        {
            try
            {
                // Runs on the captured context, so the tab updates below happen on the UI thread.
                var fetchedDevices = await this.deviceManagementService.GetAllAsync(this.cts.Token);

                var deviceModels = fetchedDevices.Select(dc => new SecureEntryDeviceModel
                {
                    Id = dc.Id,
                    DefaultViewEtag = dc.DefaultViewETag,
                    Name = dc.Name,
                    User = dc.User,
                    Model = dc.Model,
                    SerialNumber = dc.SerialNumber,
                    Host = dc.Host,
                    Port = dc.Port,
                    Firmware = dc.FwVersion
                }).ToList();

                // Init must run before the tab is enabled so the user never sees an empty, usable
                // list.
                this.managementVM.Init(deviceModels, this.cts.Token);
                this.managementVM.IsEnabled = true;
                this.discoveryVM.IsEnabled = true;
            }
            catch (SecureEntryDeviceManagementException ex)
            {
                // Disable all device management tabs if we were unable to fetch a list of configured devices
                this.DeviceManagementTabs.ForEach(dmt => dmt.IsEnabled = false);
                Log.Error("Could not fetch devices from Secure Entry", ex);
            }
            catch
            {
                // Anything other than a device management failure is rethrown so the Track wrapper
                // can record it.
                throw;
            }
        }

        #region Event Handlers

        private void ManagementVM_SyncRequested(object sender, SyncRequestedEventArgs e)
        {
            // Update the database of already registered devices
            this.discoveryVM.UpdateAddedDevicesList(e.AddedDevices);
        }

        private void ManagementVM_LicenseEstimationUpdated(object sender, LicenseEstimationUpdatedEventArgs e)
        {
            // NOTE: This is a deliberate design choice, where the Door Licenses tab is not enabled until
            // after either (a) A device has been added or has completed sync in the device management tab, and
            // (b) the device management tab has updated it's estimated license count. These two conditions are
            // meant to ensure that the API refresh has been successful.

            if (!this.doorLicensesVM.IsEnabled)
            {
                // Initialize the Door Licenses tab and enable the tab
                this.doorLicensesVM.IsEnabled = true;
                // The tab is marked enabled before the async init starts, so a second estimate
                // arriving meanwhile takes the update path instead of starting another init.
                _ = this.doorLicensesVM.InitAsync(e.EstimatedDoorLicenseCount).Track(Tracker.Instance, "Init Secure Entry Door License Tab");
            }
            else
            {
                // While the tab is enabled (has already been initialized), simply update the count
                this.doorLicensesVM.UpdateEstimatedDoorLicenseCount(e.EstimatedDoorLicenseCount);
            }
        }

        private void DiscoveryVM_DevicesAdded(object sender, EventArgs e)
        {
            // Switch to management tab if discoveryVM initiated sync
            this.SelectedTab = this.managementVM;
        }

        private void ManagementVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Catches the management tab switching overlays after it has been selected; tabs
            // selected later sync through SelectedTab.
            if (sender is ITabControlItem tab && e.PropertyName.Equals("OverlayVM"))
            {
                // Sync the overlay with the tab's opverlay
                this.OverlayVM = tab.OverlayVM;
            }
        }
        #endregion
    }
}
