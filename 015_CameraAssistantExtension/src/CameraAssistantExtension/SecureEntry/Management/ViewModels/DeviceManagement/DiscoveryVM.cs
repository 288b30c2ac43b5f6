/*
 * Runs network discovery of devices and shows the results as a filterable, selectable list.
 * Selected rows are handed to DiscoveryAddOverlayVM. NewDeviceInfo events are merged by device Id
 * into DiscoveredDevices on the UI thread. DeviceView filters that collection by search text, by
 * serials already added (supplied through UpdateAddedDevicesList) and, unless ShowAllDevices is
 * set, by supported model prefixes. Derived counts are re-announced through UpdateUI. When the
 * overlay closes after a fully successful add, DevicesAdded is raised.
 */
using Telvonex.ApplicationTracking;

using Telvonex.OptimizerCommon.SystemControl.Communication;

using Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery;

using Telvonex.OptimizerCommon.Util;

using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;
using CommunityToolkit.Mvvm.ComponentModel;

using System;

using System.Collections.Generic;

using System.Collections.Specialized;

using System.ComponentModel;

using System.Linq;

using System.Threading;

using System.Threading.Tasks;

using System.Windows;

using System.Windows.Data;

using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    internal class DiscoveryVM : ObservableObject, ITabControlItem, IDisposable
    {
        private readonly IDeviceDiscoveryClient deviceDiscoveryClient;
        private readonly DiscoveryAddOverlayVM discoveryAddOverlayVM;
        private readonly CollectionViewSource deviceView;
        /// <summary>
        /// Serial numbers of devices that are already managed. Rows with a matching serial are
        /// hidden from the view and left out of counts and of the add list.
        /// </summary>
        private readonly List<string> addedDevicesSerials = new();

        private bool isDisposed;

        /// <summary>
        /// A new source is created by each StartDiscovery. Cancelling it stops the running search.
        /// </summary>
        private CancellationTokenSource discoveryCts;

        private bool isTabEnabled;
        private string searchText;
        private bool showAllDevices;
        private bool isSelected;

        public DiscoveryVM()
            : this(new NullDeviceManagementService())
        {
        }

        public RangedObservableCollection<DiscoveredDeviceModel> DiscoveredDevices { get; } = new RangedObservableCollection<DiscoveredDeviceModel>();

        public DiscoveryVM(IDeviceManagementService deviceManagementService)
        {
            // In the designer nothing is wired, so deviceView, OverlayVM and the discovery client
            // stay null.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Design time, no service dependencies here
            }
            else
            {
                DiscoveredDevices.CollectionChanged += Devices_CollectionChanged;
                discoveryAddOverlayVM = new DiscoveryAddOverlayVM(deviceManagementService);
                discoveryAddOverlayVM.PropertyChanged += DiscoveryAddOverlayVM_PropertyChanged;
                OverlayVM = discoveryAddOverlayVM;

                deviceView = new CollectionViewSource();
                deviceDiscoveryClient = new DeviceDiscoveryClient();

                // Discovery starts as soon as the view model is built, before any tab is selected.
                StartDiscovery();
            }
        }

        /// <summary>
        /// Ignores the search text. Example: 5 discovered, 1 already added, and 3 of the other 4
        /// matching a supported prefix gives (3) with ShowAllDevices off and (4) with it on.
        /// </summary>
        public string Title => Resources.SecureEntryDeviceManagementTabDiscoveryTitle + $" ({(ShowAllDevices ? GetDiscoveredNotAddedDevices().Count() : SupportedDevicesCount)})";

        public bool IsEnabled
        {
            get => isTabEnabled;
            set => base.SetProperty(ref isTabEnabled, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                SetProperty(ref isSelected, value);
                // Re-running Filter on every tab switch picks up serials that
                // UpdateAddedDevicesList stored while the tab was not selected.
                DeviceView.View.Refresh();
            }
        }

        public OverlayVM OverlayVM { get; }

        public CollectionViewSource DeviceView => deviceView;

        /// <summary>
        /// Tri-state over visible rows only. It is true when every row is selected, null when some
        /// are, and false when none are or the view is empty.
        /// </summary>
        public bool? IsAllSelected
        {
            get
            {
                var views = GetViewedDiscoveredDevices();
                if (views.Any(dc => dc.IsSelected))
                {
                    if (views.All(dc => dc.IsSelected))
                        return true;
                    return null;
                }
                return false;
            }
        }

        public string SearchText
        {
            get => searchText;
            set
            {
                SetProperty(ref searchText, value);
                // Clears the selection of every not-added row, visible or not, so rows hidden by
                // the new search cannot stay selected and be sent to the add overlay.
                GetDiscoveredNotAddedDevices().ToList().ForEach(dc => dc.IsSelected = false);
                UpdateUI();
                DeviceView.View.Refresh();
            }
        }

        public bool ShowAllDevices
        {
            get => showAllDevices;
            set
            {
                SetProperty(ref showAllDevices, value);
                // Selection is cleared here too. The count updates arrive through the per-row
                // IsSelected handler.
                GetDiscoveredNotAddedDevices().ToList().ForEach(dc => dc.IsSelected = false);
                DeviceView.View.Refresh();
            }
        }

        /// <summary>
        /// Like SelectedDevices, this looks only at rows the current filter lets through.
        /// </summary>
        public bool IsAddEnabled => GetViewedDiscoveredDevices().Any(dc => dc.IsSelected);

        public int SupportedDevicesCount => GetDiscoveredNotAddedDevices().Count(dd => IsMatchingValidModels(dd));

        public int SelectedDevices => GetViewedDiscoveredDevices().Count(dc => dc.IsSelected);

        public ICommand StartAddCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        // Takes selected, not-added rows from the full list instead of the view.
                        // ToList fixes the set before the overlay stores it.
                        discoveryAddOverlayVM.InitForm(GetDiscoveredNotAddedDevices()
                                                  .Where(dd => dd.IsSelected)
                                                  .ToList());
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex);
                    }
                });
            }
        }

        public ICommand SelectAllCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        // If every visible row is selected, this clears them all. In any other
                        // state, including a partial selection, it selects every visible row.
                        var isAllSelected = IsAllSelected == true;
                        foreach (var discovered in DeviceView.View.Cast<DiscoveredDeviceModel>())
                        {
                            discovered.IsSelected = !isAllSelected;
                        }
                        OnPropertyChanged(nameof(IsAllSelected));
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex);
                    }
                });
            }
        }

        public ICommand ClearSearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        // Going through the setter also clears the selection and refreshes the
                        // view.
                        SearchText = null;
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex);
                    }
                });
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new RelayCommand(() => RefreshSearch());
            }
        }

        public event EventHandler DevicesAdded;

        /// <summary>
        /// Replaces the stored serials completely. The view is refreshed only when the tab is
        /// selected, because selecting the tab refreshes it anyway.
        /// </summary>
        public void UpdateAddedDevicesList(IEnumerable<string> existingDeviceSerialNumbers)
        {
            addedDevicesSerials.Clear();
            addedDevicesSerials.AddRange(existingDeviceSerialNumbers);

            UpdateUI();

            if (IsSelected)
            {
                DeviceView.View.Refresh();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Cancels and releases the current search's token source. A second call returns
                // early through isDisposed.
                if (discoveryCts != null)
                {
                    discoveryCts.Cancel();
                    discoveryCts.Dispose();
                }
            }

            isDisposed = true;
        }

        /// <summary>
        /// Unsubscribing and cancelling come first, so events the old search raises after this
        /// point no longer reach this view model. StartDiscovery then subscribes again with a new
        /// token source.
        /// </summary>
        private void RefreshSearch()
        {
            TrackerFactory.Instance.TrackEvent("Secure Entry Refresh Device Discovery Search");

            deviceDiscoveryClient.NewDeviceInfo -= DeviceDiscovery_NewDeviceInfo;
            discoveryCts?.Cancel();
            DiscoveredDevices.Clear();
            UpdateUI();
            StartDiscovery();
        }

        private void StartDiscovery()
        {
            // Points the view at DiscoveredDevices and routes filtering through Filter. The view's
            // CollectionChanged also triggers UpdateUI.
            DeviceView.Source = DiscoveredDevices;
            DeviceView.View.Filter = o => Filter(o as DiscoveredDeviceModel);
            DeviceView.View.CollectionChanged += Devices_CollectionChanged;
            OnPropertyChanged(nameof(DeviceView));

            deviceDiscoveryClient.NewDeviceInfo += DeviceDiscovery_NewDeviceInfo;
            discoveryCts = new CancellationTokenSource();
            // The search runs on a thread-pool task with an empty string argument. The task is
            // handed to Track and is not awaited.
            Task.Run(async () =>
            {
                await deviceDiscoveryClient.SearchAsync(KnownEndpoint.Http, string.Empty, discoveryCts.Token);
            })
            .Track(Tracker.Instance, "Start Device Discovery");
        }

        /// <summary>
        /// Raises change notices for every derived value, so bindings read them again after the
        /// list or the filter inputs change.
        /// </summary>
        private void UpdateUI()
        {
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(SupportedDevicesCount));
            OnPropertyChanged(nameof(IsAllSelected));
            OnPropertyChanged(nameof(SelectedDevices));
            OnPropertyChanged(nameof(IsAddEnabled));
        }

        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateUI();
        }

        private void DeviceDiscovery_NewDeviceInfo(object sender, NewDeviceInfoEventArgs e)
        {
            // Events may come from a background thread, so the merge runs synchronously on the UI
            // dispatcher, where the bound collection lives.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var devicesToAdd = new List<DiscoveredDeviceModel>();

                foreach (var device in e.Devices)
                {
                    // A known Id updates the existing row in place and keeps its selection.
                    // Duplicate Ids never become separate rows.
                    if (DiscoveredDevices.Any(d => d.DeviceInfo.Id == device.Id))
                    {
                        var existing = DiscoveredDevices.FirstOrDefault(d => d.DeviceInfo.Id == device.Id);
                        if (existing != null)
                        {
                            existing.DeviceInfo = device;
                        }
                    }
                    else
                    {
                        // Compared with the rows already listed, not counting devices queued in
                        // this batch. Example: with 9,999 rows and 5 new devices, all 5 are added,
                        // giving 10,004. At the limit, discovery is cancelled and queued new
                        // devices are dropped, while in-place updates already made stay.
                        if (DiscoveredDevices.Count >= DeviceManagementDefinitions.MaxDiscoveredDevices)
                        {
                            discoveryCts.Cancel();
                            return;
                        }

                        var deviceInfoVm = new DiscoveredDeviceModel(device);
                        deviceInfoVm.PropertyChanged += DiscoveredDeviceModelPropertyChanged;

                        // Also removes duplicate Ids within one batch, so the first occurrence is
                        // kept.
                        if (!devicesToAdd.Any(dta => dta.DeviceInfo.Id.Equals(deviceInfoVm.DeviceInfo.Id)))
                        {
                            devicesToAdd.Add(deviceInfoVm);
                        }
                    }
                }

                if (devicesToAdd.Any())
                {
                    DiscoveredDevices.AddRange(devicesToAdd);
                }
            });
        }

        private void DiscoveredDeviceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection changes affect the counts and the select-all state, so other row
            // property changes are ignored here.
            if (sender is DiscoveredDeviceModel && e.PropertyName.Equals(nameof(DiscoveredDeviceModel.IsSelected)))
            {
                OnPropertyChanged(nameof(SelectedDevices));
                OnPropertyChanged(nameof(IsAllSelected));
                OnPropertyChanged(nameof(IsAddEnabled));
            }
        }

        private void DiscoveryAddOverlayVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires only when the overlay is hidden with Success set, that is, after an add in
            // which every selected device succeeded. Closing the overlay in any other way raises
            // nothing.
            if (sender is DiscoveryAddOverlayVM vm &&
                e.PropertyName.Equals(nameof(DiscoveryAddOverlayVM.Show)) &&
                !discoveryAddOverlayVM.Show &&
                discoveryAddOverlayVM.Success)
            {
                DevicesAdded?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Order of checks: the search text must match name, serial or IPv4 address; rows with an
        /// added serial are hidden; then the row must be a supported model unless ShowAllDevices is
        /// set. Example: the search "a12" keeps a row named "TELVONEX A12".
        /// </summary>
        private bool Filter(DiscoveredDeviceModel deviceModel)
        {
            if (!string.IsNullOrEmpty(SearchText))
            {
                if (!IsMatchingFilter(deviceModel.DeviceInfo.NiceName) &&
                    !IsMatchingFilter(deviceModel.DeviceInfo.SerialNumber) &&
                    !IsMatchingFilter(deviceModel.DeviceInfo.IpV4Address))
                {
                    return false;
                }
            }

            if (addedDevicesSerials.Any(ads => ads.Equals(deviceModel.DeviceInfo.SerialNumber)))
            {
                return false;
            }

            return ShowAllDevices || IsMatchingValidModels(deviceModel);
        }

        private bool IsMatchingValidModels(DiscoveredDeviceModel deviceModel)
        {
            // A null NiceName counts as unsupported. The prefix comparison uses StartsWith without
            // a comparison option, so it is case-sensitive.
            return deviceModel.DeviceInfo.NiceName != null && DeviceManagementDefinitions.SupportedDeviceModels.Any(m => deviceModel.DeviceInfo.NiceName.StartsWith(m));
        }

        /// <summary>
        /// Case-insensitive substring match, and a null field never matches. It is called only when
        /// SearchText is non-empty.
        /// </summary>
        private bool IsMatchingFilter(string parameter) => parameter != null && !(parameter.IndexOf(SearchText.ToLowerInvariant(), StringComparison.OrdinalIgnoreCase) < 0);

        /// <summary>
        /// Serial numbers are compared exactly, and the query is evaluated again on each use.
        /// </summary>
        private IEnumerable<DiscoveredDeviceModel> GetDiscoveredNotAddedDevices() => DiscoveredDevices
                                                                                            .Where(dd => !addedDevicesSerials.Any(ads => ads.Equals(dd.DeviceInfo.SerialNumber)));

        /// <summary>
        /// The rows that pass the current filter, in view order.
        /// </summary>
        private IEnumerable<DiscoveredDeviceModel> GetViewedDiscoveredDevices() => DeviceView.View.Cast<DiscoveredDeviceModel>();
    }
}
