/*
 * User control that finds devices in the background, lists them in a filterable tree, and shows
 * either the settings page or the application tabs of the selected device through a proxy.
 * Application lists reported by the tab control are completed with hardware id, firmware and
 * architecture, stored per serial number under a lock, and handed to the update handler. A device
 * whose list contains an available update is marked in the tree. Other components read and replace
 * the stored states through GetAcapInstallStates and SetAcapInstallStates, which work on copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using CameraAssistantExtension.DeviceBrowser.AcapStore;
using CameraAssistantExtension.DeviceBrowser.Proxy;
using CameraAssistantExtension.DeviceBrowser.UI.AcapUpdateUI;
using CameraAssistantExtension.DeviceBrowser.UI.Controls;
using CameraAssistantExtension.DeviceBrowser.Util;
using CameraAssistantExtension.Properties;
using DeviceStatus = CameraAssistantExtension.DeviceBrowser.UI.Controls.DeviceStatus;

namespace CameraAssistantExtension.DeviceBrowser.CameraAssistant
{
    /// <summary>
    /// The device assistant: the list of the maker's devices on the left (with a search box), and
    /// for the selected device its details, its web page (Settings) and its applications
    /// (Applications, a tab each). The applications reported by the devices are kept as install
    /// states; the store is asked for newer releases of them, and devices with an update are marked
    /// in the list. The details menu opens the update window.
    /// </summary>
    internal class CameraAssistantDeviceBrowser : UserControl, IDeviceBrowser, IAcapInfoHandler
    {
        /// <summary>
        /// Every read and write of acapInstallStates takes this lock.
        /// </summary>
        private readonly object stateLock = new object();
        /// <summary>
        /// Latest install state per device serial number; a newer state for the same serial
        /// replaces the older one.
        /// </summary>
        private readonly Dictionary<string, AcapInstallState> acapInstallStates = new Dictionary<string, AcapInstallState>();
        private readonly IDeviceProxyManager deviceProxyManager = new DeviceProxyManager();
        private readonly AcapUpdateHandler acapUpdateHandler;
        private readonly TabLinkBarItem settingsItem = new TabLinkBarItem(Resources.Settings, CameraAssistantBrowserView.Settings);
        private readonly TabLinkBarItem applicationsItem = new TabLinkBarItem(Resources.DeviceBrowserApplications, CameraAssistantBrowserView.Applications);
        /// <summary>
        /// Folder under the application data path, shared by the update handler, the settings view
        /// and the application tabs.
        /// </summary>
        private readonly string cachePath;

        private DeviceTreeView deviceTreeView;
        private TextBox searchBox;
        private DeviceInfoPane deviceInfoPane;
        private TabLinkBar tabLinkBar;
        private Panel contentPanel;
        private SettingsView settingsView;
        private ApplicationTabControl applicationTabControl;
        private ContextMenuStrip deviceMenu;
        private IDeviceFilter deviceFilter;
        private Device selectedDevice;
        /// <summary>
        /// The proxied device whose applications the tab control currently holds; ShowSelectedView
        /// compares against it to skip reloading the same device.
        /// </summary>
        private Device applicationsDevice;

        public CameraAssistantDeviceBrowser()
        {
            // CreateDirectory does nothing when the folder already exists, so each new browser can
            // call it.
            cachePath = Path.Combine(Definitions.ApplicationDataPath, "DeviceBrowser");
            Directory.CreateDirectory(cachePath);
            acapUpdateHandler = new AcapUpdateHandler(cachePath);

            // The child controls exist only after this call, so all the wiring below must follow
            // it.
            InitializeComponent();

            settingsView.CachePath = cachePath;
            applicationTabControl.CachePath = cachePath;
            tabLinkBar.SetItems(new[] { settingsItem, applicationsItem });

            deviceTreeView.OnDeviceSelected += DeviceTreeView_OnDeviceSelected;
            // Only the selected device's row gets the menu, because the menu's actions use
            // SelectedDevice; right-clicking any other row shows nothing.
            deviceTreeView.OnContextMenuNeeded += (s, e) => e.ContextMenuStrip = e.Device == SelectedDevice ? deviceMenu : null;
            deviceInfoPane.OnMenuButtonClicked += (s, e) => deviceMenu.Show(Cursor.Position);
            // Switching tabs starts the view load without awaiting it; its errors are only logged.
            tabLinkBar.OnTabLinkSelected += (s, e) => ShowSelectedView().LogError();
            searchBox.TextChanged += (s, e) => ApplyFilters();
            applicationTabControl.OnNewAcapInstallState += ApplicationTabControl_OnNewAcapInstallState;

            // Loading starts at construction and runs in the background; code that needs Devices
            // or the tree filled should await LoadingTask.
            LoadingTask = LoadDevicesAsync();
        }

        #region IDeviceBrowser

        public UserControl UserControl => this;

        public Device SelectedDevice => deviceTreeView.SelectedDevice;

        public void SetFilter(IDeviceFilter deviceFilter)
        {
            this.deviceFilter = deviceFilter;
            ApplyFilters();
        }

        public void SetTheme(ThemeType themeType)
        {
            var theme = themeType == ThemeType.Dark
                ? new Theme { Name = "Dark", BackColor = Color.FromArgb(38, 38, 38), ForeColor = Color.White, ThemeHint = ThemeHint.Dark }
                : new Theme();
            BackColor = theme.BackColor;
            deviceTreeView.ApplyTheme(theme);
            tabLinkBar.ApplyTheme(theme);
            applicationTabControl.ApplyTheme(theme);
        }

        #endregion

        #region IAcapInfoHandler

        public IList<AcapInstallState> GetAcapInstallStates()
        {
            lock (stateLock)
            {
                // Each state is copied, so callers get their own objects and lists rather than the
                // stored ones.
                return acapInstallStates.Values.Select(s => new AcapInstallState(s)).ToList();
            }
        }

        /// <summary>
        /// States read elsewhere (the diagnostics collection) carry the hardware id and firmware the
        /// store needs; they replace older states of the same devices.
        /// </summary>
        public void SetAcapInstallStates(IList<AcapInstallState> acapInstallStateList)
        {
            if (acapInstallStateList == null)
            {
                return;
            }

            // Entries that are null or lack a serial number are skipped, since the serial is the
            // dictionary key.
            foreach (var state in acapInstallStateList.Where(s => !string.IsNullOrEmpty(s?.DeviceSerialNumber)))
            {
                AddInstallState(new AcapInstallState(state));
            }
            // The update check runs without being awaited; its errors are logged.
            CheckForUpdatesAsync(acapInstallStateList.ToList()).LogError();
        }

        #endregion

        /// <summary>
        /// Completes when the device list has been read and handed to the list.
        /// </summary>
        internal Task LoadingTask { get; private set; }

        internal IList<Device> Devices { get; private set; } = new List<Device>();

        internal IAcapUpdateHandler AcapUpdateHandler => acapUpdateHandler;

        internal ApplicationTabControl ApplicationTabControl => applicationTabControl;

        internal void SelectDevice(Device device)
        {
            deviceTreeView.SelectedDevice = device;
        }

        internal void ShowView(CameraAssistantBrowserView view)
        {
            // Any view other than Applications selects the Settings tab.
            tabLinkBar.SelectedTabLinkBarItem = view == CameraAssistantBrowserView.Applications ? applicationsItem : settingsItem;
        }

        /// <summary>
        /// Opens the update window of the selected device (blocks until it is closed).
        /// </summary>
        internal void ShowUpdateWindow()
        {
            var device = SelectedDevice;
            if (device == null)
            {
                return;
            }
            // The stored state is passed as it is; it is null when no application list has been
            // recorded for the device.
            new AcapUpdateForm().ShowWindow(acapUpdateHandler, device, FindInstallState(device));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Proxy shutdown is started but not awaited, since Dispose is synchronous; its
                // failures are only logged.
                deviceProxyManager.TerminateAllAsync().LogError();
                deviceMenu.Dispose();
            }
            base.Dispose(disposing);
        }

        private async Task LoadDevicesAsync()
        {
            // FindAll runs on a thread-pool thread. The code after this await touches controls, so
            // it relies on resuming on the UI context the constructor ran on.
            var devices = await Task.Run(() => new DeviceFinder(true).FindAll());
            // Devices is set before the tree is filled, so serial-number lookups in the handlers
            // find the devices once rows are visible.
            Devices = devices;
            deviceTreeView.LoadDevices(devices);
            Tracker.Instance.TrackEvent("Device Browser Loaded", "DeviceCount", devices.Count);

            // Status is fetched after the list is shown, so rows first appear without a status dot
            // and get it afterwards.
            List<DeviceState> states = await DeviceStateService.Instance.GetStatesAsync(devices);
            foreach (var state in states)
            {
                deviceTreeView.UpdateDeviceStatus(state.Device, ToBrowserStatus(state));
            }
        }

        /// <summary>
        /// Disabled wins over any reported status; only OK and NotResponding map to a known status,
        /// and every other value shows as Unknown.
        /// </summary>
        private static DeviceStatus ToBrowserStatus(DeviceState state)
        {
            if (state.IsDisabled)
            {
                return DeviceStatus.Disabled;
            }
            switch (state.DeviceStatus)
            {
                case Telvonex.OptimizerCommon.Util.DeviceState.DeviceStatus.OK:
                    return DeviceStatus.Online;
                case Telvonex.OptimizerCommon.Util.DeviceState.DeviceStatus.NotResponding:
                    return DeviceStatus.Offline;
                default:
                    return DeviceStatus.Unknown;
            }
        }

        private void ApplyFilters()
        {
            // The search text always goes to the tree; the outside filter is added only when one
            // was set, and an empty list means no type filtering.
            var filters = deviceFilter != null ? new List<IDeviceFilter> { deviceFilter } : new List<IDeviceFilter>();
            deviceTreeView.SetFilters(filters, searchBox.Text);
        }

        private void DeviceTreeView_OnDeviceSelected(object sender, EventArgs e)
        {
            selectedDevice = deviceTreeView.SelectedDevice;
            deviceInfoPane.Device = selectedDevice;
            ShowSelectedView().LogError();
        }

        /// <summary>
        /// Shows the chosen view for the selected device, reached through its proxy where the
        /// device has one.
        /// </summary>
        private async Task ShowSelectedView()
        {
            // The selection is captured at the start; after the awaits, comparing it with
            // selectedDevice tells whether the user has moved on.
            var device = selectedDevice;
            if (device == null)
            {
                return;
            }

            // Visibility is switched before the device is reached, so the chosen view appears at
            // once while loading continues.
            var view = (CameraAssistantBrowserView)tabLinkBar.SelectedTabLinkBarItem.UserData;
            settingsView.Visible = view == CameraAssistantBrowserView.Settings;
            applicationTabControl.Visible = view == CameraAssistantBrowserView.Applications;

            Device proxied;
            try
            {
                // The pages need the device's credentials and security options.
                await device.RequestDeviceDetailsAsync();
                proxied = await deviceProxyManager.GetProxyDeviceAsync(device);
            }
            catch (Exception ex)
            {
                // The error is reported in the settings view and the method stops without loading
                // anything.
                Log.Error($"Failed to reach {device.Name}: {ex.Message}");
                settingsView.ShowError(device, ex.Message);
                return;
            }

            // A newer selection made during the awaits wins; this stale call stops without
            // touching the views.
            if (device != selectedDevice)
            {
                return;
            }

            if (view == CameraAssistantBrowserView.Applications)
            {
                // The list refreshes itself while shown, so it is loaded again only for another device.
                if (applicationsDevice != proxied)
                {
                    // Set before loading, so another call for the same device while the load runs
                    // does not start a second load.
                    applicationsDevice = proxied;
                    await applicationTabControl.LoadApplicationsAsync(proxied);
                }
            }
            else
            {
                settingsView.LoadPage(proxied);
            }
        }

        /// <summary>
        /// The list read from a device lacks the hardware id and firmware: they come from the
        /// device's earlier state, or else from the device's parameters.
        /// </summary>
        private void ApplicationTabControl_OnNewAcapInstallState(object sender, NewAcapInstallStateEventArgs args)
        {
            var state = args.AcapInstallState;
            // The device is looked up by serial number; when none matches, the current selection
            // is taken as the source.
            var device = Devices.FirstOrDefault(d => d.SerialNumber == state.DeviceSerialNumber) ?? selectedDevice;
            CompleteAndCheckAsync(state, device).LogError();
        }

        private async Task CompleteAndCheckAsync(AcapInstallState state, Device device)
        {
            // A previous state with a hardware id spares a round trip to the device; its firmware
            // and architecture are taken over along with it.
            var previous = FindInstallState(state.DeviceSerialNumber);
            if (previous != null && !string.IsNullOrEmpty(previous.HardwareId))
            {
                state.HardwareId = previous.HardwareId;
                state.Firmware = previous.Firmware;
                state.Architecture = previous.Architecture;
            }
            else if (device != null)
            {
                var driver = await DeviceCommunicationHelper.CreateDeviceDriverAsync(device, false);
                // Asks the device for the three properties in one request; ReadParameter then
                // picks each name=value line out of the reply.
                var parameters = await driver.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=Properties.System.HardwareID,Properties.Firmware.Version,Properties.System.Architecture");
                state.HardwareId = ReadParameter(parameters, "Properties.System.HardwareID");
                // A missing firmware parameter falls back to the firmware version the device list
                // reported.
                state.Firmware = ReadParameter(parameters, "Properties.Firmware.Version") ?? device.FirmwareVersion;
                state.Architecture = ReadParameter(parameters, "Properties.System.Architecture");
            }

            // The state is stored even when neither source gave a hardware id; the update check
            // then fetches releases but leaves the device's mark alone.
            AddInstallState(state);
            await CheckForUpdatesAsync(new List<AcapInstallState> { state });
        }

        private static string ReadParameter(string parameters, string name)
        {
            // Regex.Escape makes the dots literal, and . stops at a newline. For
            // "Properties.Firmware.Version=10.12.3\r" the group is "10.12.3\r", and Trim yields
            // "10.12.3"; no match gives null.
            var match = Regex.Match(parameters ?? string.Empty, Regex.Escape(name) + "=(.*)");
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }

        private void AddInstallState(AcapInstallState state)
        {
            lock (stateLock)
            {
                // The indexer replaces any earlier state of the same serial number instead of
                // throwing on a duplicate key.
                acapInstallStates[state.DeviceSerialNumber] = state;
            }
        }

        private AcapInstallState FindInstallState(Device device)
        {
            return device == null ? null : FindInstallState(device.SerialNumber);
        }

        private AcapInstallState FindInstallState(string serialNumber)
        {
            lock (stateLock)
            {
                // A null serial returns null here, because Dictionary lookups throw on a null key.
                return serialNumber != null && acapInstallStates.TryGetValue(serialNumber, out var state) ? state : null;
            }
        }

        /// <summary>
        /// Asks the store for each state's hardware and marks the device when one of its
        /// applications has a newer release that the user has not chosen to forget.
        /// </summary>
        private async Task CheckForUpdatesAsync(List<AcapInstallState> states)
        {
            // States are checked one after another; a failing store request is logged and skips
            // only that state.
            foreach (var state in states)
            {
                try
                {
                    await acapUpdateHandler.UpdateAcapListAsync(state);
                }
                catch (Exception ex)
                {
                    Log.Error($"Failed to get application releases for {state.DeviceSerialNumber}: {ex.Message}");
                    continue;
                }

                var device = Devices.FirstOrDefault(d => d.SerialNumber == state.DeviceSerialNumber);
                // Marking needs the device in the list, a firmware that Version can parse and a
                // hardware id. "10.12.3" parses, but "10.12.3-beta" does not, and then the tree is
                // left unchanged.
                if (device != null && Version.TryParse(state.Firmware, out var firmware) && !string.IsNullOrEmpty(state.HardwareId))
                {
                    var hardware = new HardwareInfo(state.HardwareId, firmware);
                    // One application with an update is enough to mark the device; a false result
                    // clears an earlier mark.
                    bool isUpdate = state.AcapVersionList.Any(v => acapUpdateHandler.IsUpdateAvailable(v, hardware, true));
                    // The tree is touched only once this control has a window handle.
                    if (IsHandleCreated)
                    {
                        deviceTreeView.SetUpdateStatus(device, isUpdate);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the layout. On the left, the search box sits above the tree. On the right are the
        /// info pane, the tab bar and a content panel holding both views, with settings visible at
        /// first. Fill-docked controls are added before the Top-docked ones because WinForms docks
        /// the last added control first, which puts the info pane on top, the tab bar beneath it
        /// and gives the rest to the content. The reload entry reloads whichever view is visible.
        /// </summary>
        private void InitializeComponent()
        {
            deviceTreeView = new DeviceTreeView();
            searchBox = new TextBox();
            deviceInfoPane = new DeviceInfoPane();
            tabLinkBar = new TabLinkBar();
            contentPanel = new Panel();
            settingsView = new SettingsView();
            applicationTabControl = new ApplicationTabControl();
            deviceMenu = new ContextMenuStrip();
            var splitContainer = new SplitContainer();
            SuspendLayout();

            deviceMenu.Items.Add(Resources.DeviceBrowserCheckForUpdates, null, (s, e) => ShowUpdateWindow());
            deviceMenu.Items.Add(Resources.DeviceBrowserReloadPage, null, (s, e) =>
            {
                if (applicationTabControl.Visible)
                {
                    applicationTabControl.ReloadPage();
                }
                else
                {
                    settingsView.ReloadPage();
                }
            });

            searchBox.Dock = DockStyle.Top;
            deviceTreeView.Dock = DockStyle.Fill;
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.FixedPanel = FixedPanel.Panel1;
            // A new container is 150 px wide and would clamp the distance: it gets a width first.
            splitContainer.Width = 1000;
            splitContainer.SplitterDistance = 220;
            splitContainer.Panel1.Controls.Add(deviceTreeView);
            splitContainer.Panel1.Controls.Add(searchBox);

            settingsView.Dock = DockStyle.Fill;
            applicationTabControl.Dock = DockStyle.Fill;
            applicationTabControl.Visible = false;
            contentPanel.Dock = DockStyle.Fill;
            contentPanel.Controls.Add(settingsView);
            contentPanel.Controls.Add(applicationTabControl);
            tabLinkBar.Dock = DockStyle.Top;
            deviceInfoPane.Dock = DockStyle.Top;
            splitContainer.Panel2.Controls.Add(contentPanel);
            splitContainer.Panel2.Controls.Add(tabLinkBar);
            splitContainer.Panel2.Controls.Add(deviceInfoPane);

            Controls.Add(splitContainer);
            Name = "CameraAssistantDeviceBrowser";
            Size = new Size(900, 500);
            ResumeLayout(false);
        }
    }
}
