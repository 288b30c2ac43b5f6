/*
 * Shows devices from the video platform configuration in a tree, with one root node for each
 * selected root type and subfolders that load on demand. The Load event sets isLoaded and starts
 * RefreshTreeAsync. That method cancels any earlier run, waits on a one-slot semaphore, rebuilds
 * rootNodeConfigurations, and calls InitTreeViewAsync, which fetches each root folder and builds
 * nodes through UpdateTreeView and FillChildren. Expanding a folder loads it if needed and queries
 * device states, and state-change events from DeviceStateService update the same nodes. Three
 * concurrent maps keep expansion, update flags and device states, so FillChildren can give them
 * back to nodes it recreates.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.DeviceBrowser;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.ConfigurationAPI.ConfigurationFaultException;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    internal partial class DeviceTreeViewControl : UserControl
    {
        /// <summary>
        /// Root groups to show; the constructor starts with cameras only, and the RootNodeTypes
        /// setter replaces the list.
        /// </summary>
        private List<RootNodeType> rootNodeTypes;
        /// <summary>
        /// Rebuilt by InitRootNodeConfiguration with one entry per selected root type. Root nodes
        /// are matched to these objects by reference in UpdateTreeView, which is why
        /// InitTreeViewAsync clears the tree after a rebuild.
        /// </summary>
        private readonly List<RootNodeConfiguration> rootNodeConfigurations;

        /// <summary>
        /// Raised with the devices of a root or group folder after it loads, but only when that
        /// folder holds at least one device.
        /// </summary>
        public event EventHandler<LoadedDevicesEventArgs> OnLoadedDevices;
        /// <summary>
        /// Not raised when a device node is selected again for the device that is already selected.
        /// </summary>
        public event EventHandler OnNodeSelected;
        /// <summary>
        /// Raised on right-click. A handler may set ContextMenuStrip, which is then shown at the
        /// cursor.
        /// </summary>
        public event EventHandler<ContextMenuStripNeededEventArgs> OnContextMenuNeeded;

        /// <summary>
        /// Expansion state per folder, written by the expand and collapse handlers and read by
        /// FillChildren to re-expand folders whose nodes were recreated.
        /// </summary>
        private readonly ConcurrentDictionary<Folder, bool> folderExpansionStateMap;
        /// <summary>
        /// Update flag per device, written by SetUpdateStatus, so that nodes created later in
        /// FillChildren get the flag as well.
        /// </summary>
        private readonly ConcurrentDictionary<FQID, bool> deviceUpdateStatusMap;
        /// <summary>
        /// Last known state per device. UpdateDeviceStatesAsync adds entries with TryAdd, and the
        /// state-change handler only updates FQIDs that are already here.
        /// </summary>
        private readonly ConcurrentDictionary<FQID, FqidState> deviceStateMap;

        /// <summary>
        /// User filters. A non-empty list turns on filtering mode, which changes the preload depth,
        /// the detail requests, the loading panel and how the tree is expanded.
        /// </summary>
        private List<IDeviceFilter> filterList;
        /// <summary>
        /// Changed only by TreeView_AfterSelect; the SelectedDevice setter only selects a node and
        /// lets that handler record the device.
        /// </summary>
        private Device selectedDevice;
        /// <summary>
        /// Single slot, so only one tree rebuild runs at a time.
        /// </summary>
        private readonly SemaphoreSlim rootConfigurationSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Replaced on every refresh and on every cancel click, so cancelling affects only the run
        /// that currently holds the token.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Set in the Load handler. Until then the RootNodeTypes setter only stores the new list,
        /// and the first refresh at Load picks it up.
        /// </summary>
        private bool isLoaded;

        public BaseTreeNode SelectedNode => treeView.SelectedNode as BaseTreeNode;

        public Device SelectedDevice
        {
            get => selectedDevice;
            // Selects the node showing this device, and TreeView_AfterSelect then updates
            // selectedDevice. A null value or a device with no node leaves the selection
            // unchanged.
            set
            {
                if (value != null)
                {
                    // FindDeviceNode also compares parent folders, so this picks the node under
                    // the device's own folder when the device appears in several folders.
                    var deviceNode = FindDeviceNode(treeView.Nodes.OfType<BaseTreeNode>(), value);
                    if (deviceNode != null)
                    {
                        treeView.SelectedNode = deviceNode;
                    }
                }
            }
        }

        public IEnumerable<FolderTreeNode> RootNodes => treeView.Nodes.OfType<FolderTreeNode>();

        public RootNodeType[] RootNodeTypes
        {
            // Returns a copy, so callers cannot change the internal list.
            get => rootNodeTypes.ToArray();
            set
            {
                // The comparison is order-sensitive: the same types in a different order count as
                // a change and start a refresh.
                if (!rootNodeTypes.SequenceEqual(value))
                {
                    rootNodeTypes = new List<RootNodeType>(value);
                    if (isLoaded)
                        RefreshTreeAsync().Track(Tracker.Instance, "Refresh Tree View");
                }
            }
        }

        // Exposes all visible devices in the treeview in whatever their current state is
        public IEnumerable<Device> LoadedDevices
        {
            // Includes only roots whose folder has been fetched. Devices hidden by a root's own
            // filter are left out, but the user filters are not applied.
            get
            {
                var devices = new List<Device>();
                foreach (var rootNodeConfiguration in rootNodeConfigurations.Where(c => c.RootFolder != null))
                {
                    devices.AddRange(GetAllDevices(rootNodeConfiguration.RootFolder, rootNodeConfiguration));
                }
                return devices;
            }
        }

        /// <summary>
        /// InitRootNodeConfiguration runs before filterList is assigned; IsFilteringActive treats a
        /// null list as no filtering, so this order works.
        /// </summary>
        public DeviceTreeViewControl()
        {
            rootNodeTypes = new List<RootNodeType> { RootNodeType.TelvonexCameras };
            rootNodeConfigurations = new List<RootNodeConfiguration>();
            InitRootNodeConfiguration();
            folderExpansionStateMap = new ConcurrentDictionary<Folder, bool>();
            deviceUpdateStatusMap = new ConcurrentDictionary<FQID, bool>();
            deviceStateMap = new ConcurrentDictionary<FQID, FqidState>();

            filterList = new List<IDeviceFilter>();

            InitializeComponent();

            treeView.AfterSelect += TreeView_AfterSelect;
            treeView.AfterExpand += TreeView_AfterExpand;
            treeView.AfterCollapse += TreeView_AfterCollapse;
            treeView.NodeMouseClick += TreeView_NodeMouseClick;

            Load += DeviceTreeViewControl_Load;

            // Subscribes to a shared singleton event; Dispose unsubscribes so the service stops
            // calling this control.
            DeviceStateService.Instance.DeviceStateChange += DeviceStateService_DeviceStateChange;
        }

        /// <summary>
        /// Any exception, including a cancellation, switches the loading panel to its error state
        /// with a Refresh button. Communication failures are logged and swallowed; all other
        /// exceptions are rethrown.
        /// </summary>
        public async Task RefreshTreeAsync()
        {
            // Start a new job that cancels the current job if it is still running.
            cts.Cancel();
            // The new source is created before waiting, so a later call can cancel this one even
            // while it is still queued on the semaphore.
            cts = new CancellationTokenSource();
            var ct = cts.Token;
            // If a later refresh cancels this token while it waits here, the
            // OperationCanceledException escapes before the try, and no semaphore slot is taken or
            // released.
            await rootConfigurationSemaphore.WaitAsync(ct);

            try
            {
                InitRootNodeConfiguration();
                await InitTreeViewAsync(ct);
            }
            catch (Exception ex)
            {
                if (!IsDisposed)
                {
                    UpdateLoadingPanel(true, true);
                }

                if (ex is CommunicationException)
                {
                    Telvonex.LoggerRegistryConfig.Log.Error($"An error occurred when refreshing device tree. {ex.Message}");
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Dispose disposes the semaphore, so releasing it after disposal is skipped.
                if (!IsDisposed)
                {
                    rootConfigurationSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Group folders (UserData is a ConfigurationItem) are fetched to the given depth and then
        /// turned into nodes. Other folders are not fetched themselves; the method recurses into
        /// their child folder nodes with depth reduced by one.
        /// </summary>
        public async Task LoadFolderContentAsync(FolderTreeNode folderTreeNode, int depth)
        {
            if (folderTreeNode.Folder.UserData is ConfigurationItem configurationItem)
            {
                // Camera or audio group
                var parentNode = folderTreeNode.Parent;
                folderTreeNode.IsLoading = true;
                var rootNodeConfiguration = folderTreeNode.Configuration;
                var deviceTreeFinder = rootNodeConfiguration.DeviceTreeFinder;
                // Camera and speaker groups both load the same way. Any other item type skips the
                // fetch but still has its children filled.
                if (configurationItem.ItemType == "CameraGroup")
                {
                    await deviceTreeFinder.LoadFolderAsync(folderTreeNode.Folder, depth);
                }
                else if (configurationItem.ItemType == "SpeakerGroup")
                {
                    await deviceTreeFinder.LoadFolderAsync(folderTreeNode.Folder, depth);
                }
                folderTreeNode.IsLoading = false;
                FillChildren(folderTreeNode, folderTreeNode.Folder, filterList);

                // The folder node is already gone if it ended up empty, so the purge continues
                // upward from its former parent.
                if (folderTreeNode.Nodes.Count == 0)
                {
                    PurgeBranch(parentNode, rootNodeConfiguration);
                }
                else
                {
                    NotifyAboutLoadedDevice(folderTreeNode.Folder, rootNodeConfiguration);
                }
            }
            else
            {
                foreach (var childFolderTreeNode in folderTreeNode.Nodes.OfType<FolderTreeNode>())
                {
                    await LoadFolderContentAsync(childFolderTreeNode, depth - 1);
                }
            }
        }

        /// <summary>
        /// Throws if the device has no FQID. Every node for that FQID is updated, since one device
        /// can appear under several folders.
        /// </summary>
        public void SetUpdateStatus(Device device, bool isUpdate)
        {
            var fqid = GetDeviceFqid(device);
            deviceUpdateStatusMap[fqid] = isUpdate;
            var deviceNodes = FindDeviceNodesFromFqid(treeView.Nodes.OfType<BaseTreeNode>(), fqid);
            foreach (var deviceNode in deviceNodes)
            {
                deviceNode.IsUpdate = isUpdate;
            }
        }

        /// <summary>
        /// A full refresh runs only when filtering switches between off and on, because preload
        /// depth and detail loading depend on that mode. Otherwise the existing roots are refilled
        /// with the new filters.
        /// </summary>
        public async Task SetFiltersAsync(List<IDeviceFilter> filterList)
        {
            var oldFilterList = this.filterList;
            var wasFilteringActive = IsFilteringActive();
            // Copied, so later changes to the caller's list do not change the tree.
            this.filterList = filterList.ToList();
            // Reads as (!was) == now, so it is true when the mode changed. For example, was=false
            // and now=true gives true == true, and a refresh runs.
            if (!wasFilteringActive == IsFilteringActive())
            {
                try
                {
                    await RefreshTreeAsync();
                }
                catch (OperationCanceledException)
                {
                    // On cancellation the previous filters are restored, which may itself refresh
                    // because the mode flips back, and the exception is rethrown. After disposal
                    // it is swallowed.
                    if (!IsDisposed)
                    {
                        // Revert to old filter
                        await SetFiltersAsync(oldFilterList);
                        // Throw to ensure nothing using the control continues
                        throw;
                    }
                }
            }
            else
            {
                rootNodeConfigurations.ForEach(c => UpdateTreeView(c));
            }
        }

        /// <summary>
        /// Unknown until a state for this device has been recorded.
        /// </summary>
        public DeviceStatus GetDeviceStatus(Device device)
        {
            if (deviceStateMap.TryGetValue(GetDeviceFqid(device), out var fqidState))
            {
                return fqidState.DeviceStatus;
            }
            else
            {
                return DeviceStatus.Unknown;
            }
        }

        /// <summary>
        /// False when no state has been recorded for the device.
        /// </summary>
        public bool IsDeviceDisabled(Device device)
        {
            if (deviceStateMap.TryGetValue(GetDeviceFqid(device), out var fqidState))
            {
                return fqidState.IsDisabled;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The order of these checks sets the order of the root nodes. With filtering on, the whole
        /// hierarchy is fetched up front (depth Int32.MaxValue); without it, only one level is
        /// fetched and deeper folders load when expanded.
        /// </summary>
        private void InitRootNodeConfiguration()
        {
            rootNodeConfigurations.Clear();
            if (rootNodeTypes.Contains(RootNodeType.TelvonexCameras))
            {
                rootNodeConfigurations.Add(new RootNodeConfiguration(
                            Properties.Resources.TreeNodeCamera,
                            TreeNodeImages.CameraKey,
                            new DeviceTreeFinder(Kind.Camera, true),
                            IsFilteringActive() ? Int32.MaxValue : 1, deferLoading: IsFilteringActive()));
            }
            if (rootNodeTypes.Contains(RootNodeType.TelvonexSpeakers))
            {
                rootNodeConfigurations.Add(new RootNodeConfiguration(
                            Properties.Resources.TreeNodeSpeaker,
                            TreeNodeImages.SpeakerKey,
                            new DeviceTreeFinder(Kind.Speaker, true),
                            IsFilteringActive() ? Int32.MaxValue : 1, deferLoading: IsFilteringActive()));
            }
            // Dedicated speakers and output devices pass a filter object instead of a preload
            // depth, and always defer loading.
            if (rootNodeTypes.Contains(RootNodeType.TelvonexDedicatedSpeakers))
            {
                rootNodeConfigurations.Add(new RootNodeConfiguration(
                            Properties.Resources.TreeNodeSpeaker,
                            TreeNodeImages.SpeakerKey,
                            new DeviceTreeFinder(Kind.Speaker, true),
                            new DedicatedSpeakerFilter(), deferLoading: true));
            }
            if (rootNodeTypes.Contains(RootNodeType.TelvonexOutputDevices))
            {
                rootNodeConfigurations.Add(new RootNodeConfiguration(
                            Properties.Resources.TreeNodeOutput,
                            TreeNodeImages.OutputDeviceKey,
                            new DeviceTreeFinder(Kind.Output, true),
                            new OutputDeviceFilter(), deferLoading: true));
            }
        }

        /// <summary>
        /// First adds an empty placeholder root for every configuration, so all roots appear in
        /// order. Then each root is fetched in turn and filled. Only the first root keeps the
        /// loading panel up; later roots keep loading after the tree is shown. An
        /// ObjectDisposedException ends the load quietly.
        /// </summary>
        private async Task InitTreeViewAsync(CancellationToken ct)
        {
            treeView.Nodes.Clear();
            UpdateLoadingPanel(show: true);
            try
            {
                rootNodeConfigurations.ForEach(c => UpdateTreeView(c));
                // Load root nodes
                foreach (var rootNodeConfiguration in rootNodeConfigurations)
                {
                    var rootFolder = new Folder(rootNodeConfiguration.Name);
                    // Replaces the placeholder's content; the root node picks up this folder in
                    // the UpdateTreeView call below.
                    rootFolder.FolderList = await rootNodeConfiguration.DeviceTreeFinder.FindAllAsync(rootNodeConfiguration.PreLoadDepth, ct);
                    rootFolder.IsLoaded = true;
                    rootNodeConfiguration.RootFolder = rootFolder;

                    // Requests details for every device that is not hidden, one at a time and
                    // before any nodes are built; the cancel button is shown only in this mode.
                    if (IsFilteringActive())
                    {
                        // If we font have details or status about device, we request every one of them.
                        await RequestDeviceDetailsAsync(rootFolder, rootNodeConfiguration, ct);
                    }

                    // The control may have been disposed during the awaits above, so the tree is
                    // not touched after that.
                    if (IsDisposed)
                    {
                        return;
                    }

                    var rootNode = UpdateTreeView(rootNodeConfiguration);
                    NotifyAboutLoadedDevice(rootFolder, rootNodeConfiguration);

                    // Reference comparison: true only for the first configuration.
                    if (rootNodeConfiguration == rootNodeConfigurations.First())
                    {
                        treeView.TopNode.Expand();
                        treeView.Show();
                        UpdateLoadingPanel(show: false);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// In error mode the show argument is ignored and the panel stays visible. The button text
        /// also serves as the mode flag read by CancelOrRefreshButton_Click.
        /// </summary>
        private void UpdateLoadingPanel(bool show, bool showError = false)
        {
            if (showError)
            {
                pictureBox.Image = Properties.Resources.Info_16x16;
                loadingPanel.Visible = true;
                cancelOrRefreshButton.Text = Properties.Resources.Refresh;
                cancelOrRefreshButton.Visible = true;
                cancelOrRefreshButton.Enabled = true;
                loadingLabel.Text = Properties.Resources.SomethingWentWrong;
            }
            else
            {
                pictureBox.Image = Properties.Resources.Loader;
                loadingPanel.Visible = show;
                cancelOrRefreshButton.Text = Properties.Resources.CancelButton;
                cancelOrRefreshButton.Visible = IsFilteringActive();
                cancelOrRefreshButton.Enabled = IsFilteringActive();
                loadingLabel.Text = IsFilteringActive() ? Properties.Resources.SearchingLabel : Properties.Resources.LoadingLabel;
            }
        }

        /// <summary>
        /// Collects devices from the folder and all its subfolders, skipping those hidden by the
        /// root's filter but not those excluded by user filters.
        /// </summary>
        private void NotifyAboutLoadedDevice(Folder folder, RootNodeConfiguration configuration)
        {
            var devices = GetAllDevices(folder, configuration);
            if (devices.Count() > 0)
            {
                OnLoadedDevices?.Invoke(this, new LoadedDevicesEventArgs(devices));
            }
        }

        /// <summary>
        /// Requests run one after another. Cancellation is checked before each device, an
        /// unauthorized fault is logged and the loop goes on, and any other exception ends the loop
        /// and propagates.
        /// </summary>
        private async Task RequestDeviceDetailsAsync(Folder folder, RootNodeConfiguration configuration, CancellationToken ct)
        {
            var devices = GetAllDevices(folder, configuration);
            if (devices.Count() > 0)
            {
                foreach (var device in devices)
                {
                    try
                    {
                        ct.ThrowIfCancellationRequested();
                        await device.RequestDeviceDetailsAsync();
                    }
                    catch (FaultException<UnauthorizedAccessFault> ex)
                    {
                        Telvonex.LoggerRegistryConfig.Log.Error($"Failed to request devices details for {device.Name}: {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Finds the root node for this configuration by reference, or creates it, then rebuilds
        /// its children. With filtering on, exactly one device node in the whole tree is selected
        /// automatically. Otherwise, 40 or fewer nodes of any kind expand fully and more collapse
        /// to the top node. In every other case the previous device selection is restored.
        /// </summary>
        private FolderTreeNode UpdateTreeView(RootNodeConfiguration rootNodeConfiguration)
        {
            var rootNode = treeView.Nodes.OfType<FolderTreeNode>().FirstOrDefault(f => f.Configuration == rootNodeConfiguration);
            if (rootNode == null)
            {
                rootNode = CreateRootNode(rootNodeConfiguration);
                treeView.Nodes.Add(rootNode);
            }
            else
            {
                // Clears existing nodes first, since FillChildren only adds and reuses nodes and
                // never removes ones that no longer match the filters.
                rootNode.Nodes.Clear();
                // Still null during the placeholder pass that runs before the fetch, so the node
                // keeps its empty folder.
                if (rootNodeConfiguration.RootFolder != null)
                {
                    rootNode.Folder = rootNodeConfiguration.RootFolder;
                }
            }
            FillChildren(rootNode, rootNode.Folder, filterList.ToList());
            // Counts every folder and device node in the tree, whether it is collapsed or not.
            var nodes = GetAllVisibleNodes(treeView.Nodes);
            if (IsFilteringActive() && (nodes.OfType<DeviceTreeNode>()).Count() == 1)
            {
                treeView.SelectedNode = nodes.OfType<DeviceTreeNode>().First();
            }
            else
            {
                if (IsFilteringActive())
                {
                    if (nodes.Count() <= 40)
                    {
                        treeView.ExpandAll();
                    }
                    else
                    {
                        treeView.CollapseAll();
                        treeView.TopNode.Expand();
                    }

                }
                // Runs the setter on the rebuilt tree, so the previously selected device is
                // selected again on its new node.
                SelectedDevice = SelectedDevice;
            }

            return rootNode;
        }

        /// <summary>
        /// Walks upward and removes each empty folder while HideEmptyFolders is set. A node without
        /// a parent (a root) stops the walk, so root nodes are never removed.
        /// </summary>
        private void PurgeBranch(TreeNode leafNode, RootNodeConfiguration configuration)
        {
            if (leafNode?.Parent == null)
            {
                return;
            }

            if (configuration.HideEmptyFolders && leafNode.Nodes.Count == 0)
            {
                var parent = leafNode.Parent;
                treeView.Nodes.Remove(leafNode);
                PurgeBranch(parent, configuration);
            }
        }

        #region Event Handling/Overriding
        private void DeviceTreeViewControl_Load(object sender, EventArgs e)
        {
            // Set before the first refresh, so RootNodeTypes changes from now on start a refresh.
            isLoaded = true;
            RefreshTreeAsync().Track(Tracker.Instance, "Initialize Camera Tree View");
        }

        /// <summary>
        /// Selecting a folder always raises OnNodeSelected and keeps the last device in
        /// selectedDevice. Exceptions from handlers are tracked and not rethrown into WinForms.
        /// </summary>
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Suppress events for 'implicit' selection, where the selected device itself has not changed
                if (e.Node is DeviceTreeNode dNode)
                {
                    if (dNode.Device.Equals(selectedDevice))
                    {
                        return;
                    }
                    else
                    {
                        selectedDevice = dNode.Device;
                    }
                }
                OnNodeSelected?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void TreeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (e.Node is FolderTreeNode fNode)
                {
                    folderExpansionStateMap[fNode.Folder] = true;
                    // Runs without being awaited; a failure goes to the tracker and not to the UI.
                    UpdateFolderContentAsync(fNode).Track(Tracker.Instance, "Load Folder Content");
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void TreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (e.Node is FolderTreeNode fNode)
                {
                    folderExpansionStateMap[fNode.Folder] = false;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The menu is shown first, then the clicked node is selected, so a right-click also moves
        /// the selection.
        /// </summary>
        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var args = new ContextMenuStripNeededEventArgs(e.Node);
                OnContextMenuNeeded?.Invoke(this, args);
                if (args.ContextMenuStrip != null)
                {
                    args.ContextMenuStrip.Show(Cursor.Position);
                }
                treeView.SelectedNode = e.Node;
            }
        }

        #endregion

        /// <summary>
        /// Fetches the folder one level deep only if it is not loaded yet, then always refreshes
        /// the states of its direct device nodes.
        /// </summary>
        private async Task UpdateFolderContentAsync(FolderTreeNode folderTreeNode)
        {
            if (!folderTreeNode.Folder.IsLoaded)
            {
                await LoadFolderContentAsync(folderTreeNode, 1);
            }
            await UpdateDeviceStatesAsync(folderTreeNode);
        }

        #region Helpers
        /// <summary>
        /// With a fetched root the new folder shares its FolderList and counts as loaded. Without
        /// one it is an empty placeholder.
        /// </summary>
        private FolderTreeNode CreateRootNode(RootNodeConfiguration configuration)
        {
            var folder = new Folder(configuration.Name);
            if (configuration.RootFolder != null)
            {
                folder.FolderList = configuration.RootFolder.FolderList;
                folder.IsLoaded = true;
            }
            return new FolderTreeNode(folder, configuration, configuration.RootImage);
        }

        /// <summary>
        /// Merges the folder model into the node. Child folder and device nodes are reused when an
        /// existing node Equals the model item and are added otherwise, and folders are handled
        /// recursively. Each device node gets its stored state and update flag back. An empty
        /// non-root folder is removed when HideEmptyFolders is set.
        /// </summary>
        private void FillChildren(FolderTreeNode folderNode, Folder folder, List<IDeviceFilter> filterList)
        {
            // These queries are lazy and re-read Nodes each time, so nodes added during the loops
            // below are found.
            var childFolderTreeNodes = folderNode.Nodes.OfType<FolderTreeNode>();
            var deviceTreeNodes = folderNode.Nodes.OfType<DeviceTreeNode>();

            foreach (var childFolder in folder.FolderList)
            {
                var childFolderTreeNode = childFolderTreeNodes.FirstOrDefault(f => f.Folder.Equals(childFolder));
                if (childFolderTreeNode == null)
                {
                    childFolderTreeNode = new FolderTreeNode(childFolder, folderNode.Configuration, TreeNodeImages.FolderKey);
                    folderNode.Nodes.Add(childFolderTreeNode);
                }
                FillChildren(childFolderTreeNode, childFolder, filterList);
            }

            foreach (var device in folder.DeviceList)
            {
                // A device needs to pass both the root's own filter and every user filter.
                if (!IsHidden(device, folderNode.Configuration) && MatchFilters(device, filterList))
                {
                    var deviceTreeNode = deviceTreeNodes.FirstOrDefault(d => d.Device.Equals(device));
                    if (deviceTreeNode == null)
                    {
                        deviceTreeNode = new DeviceTreeNode(device);
                        folderNode.Nodes.Add(deviceTreeNode);
                    }
                    var fqid = GetDeviceFqid(device);
                    if (deviceStateMap.TryGetValue(fqid, out var fqidState))
                    {
                        deviceTreeNode.DeviceStatus = fqidState.DeviceStatus;
                        deviceTreeNode.IsDeviceDisabled = fqidState.IsDisabled;
                    }

                    if (deviceUpdateStatusMap.TryGetValue(fqid, out var isUpdate))
                    {
                        deviceTreeNode.IsUpdate = isUpdate;
                    }
                }
            }

            // Root nodes have no Parent, so they stay even when empty.
            if (folderNode.Nodes.Count == 0 && folderNode.Parent != null && folderNode.Configuration.HideEmptyFolders)
            {
                treeView.Nodes.Remove(folderNode);
            }
            else
            {
                if (folderExpansionStateMap.TryGetValue(folder, out var expandState) && expandState)
                {
                    folderNode.Expand();
                }
            }
        }

        private bool IsFilteringActive()
        {
            // The null check matters because the constructor calls this before filterList is
            // assigned.
            return filterList != null && filterList.Count() > 0;
        }

        private bool IsHidden(Device device, RootNodeConfiguration configuration)
        {
            // A configuration without its own filter hides nothing.
            return configuration.DeviceFilter != null && !configuration.DeviceFilter.IsMatch(device);
        }

        private bool MatchFilters(Device device, List<IDeviceFilter> filterList)
        {
            if (filterList == null)
            {
                return true;
            }
            // All on an empty list returns true, so no filters means every device matches.
            return filterList.All(f => f.IsMatch(device));
        }

        /// <summary>
        /// Looks only at direct device children, not subfolders. Distinct FQIDs are sent in one
        /// batch. TryAdd leaves an existing map entry in place, but the node still gets the new
        /// state.
        /// </summary>
        private async Task UpdateDeviceStatesAsync(FolderTreeNode folderTreeNode)
        {
            var deviceFqids = folderTreeNode.Nodes.OfType<DeviceTreeNode>().Select(d => GetDeviceFqid(d.Device))
                .Distinct().ToList();
            if (deviceFqids.Any())
            {
                var states = await DeviceStateService.Instance.GetStatesForFqidsAsync(deviceFqids);
                foreach (var deviceTreeNode in folderTreeNode.Nodes.OfType<DeviceTreeNode>())
                {
                    var state = states.FirstOrDefault(s => s.Fqid == deviceTreeNode.Device.UserData as FQID);
                    if (state != null)
                    {
                        deviceStateMap.TryAdd(GetDeviceFqid(deviceTreeNode.Device), state);
                        deviceTreeNode.IsDeviceDisabled = state.IsDisabled;
                        deviceTreeNode.DeviceStatus = state.DeviceStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Recurses through all subfolders; the root's filter applies at every level.
        /// </summary>
        private IEnumerable<Device> GetAllDevices(Folder folder, RootNodeConfiguration configuration)
        {
            var devices = new List<Device>();
            devices.AddRange(folder.DeviceList.Where(d => !IsHidden(d, configuration)));
            foreach (var childFolder in folder.FolderList)
            {
                devices.AddRange(GetAllDevices(childFolder, configuration));
            }
            return devices;
        }

        private IEnumerable<BaseTreeNode> GetAllVisibleNodes(TreeNodeCollection nodes)
        {
            var deviceNodes = new List<BaseTreeNode>();
            deviceNodes.AddRange(nodes.OfType<BaseTreeNode>());
            foreach (var folderNode in nodes.OfType<FolderTreeNode>())
            {
                deviceNodes.AddRange(GetAllVisibleNodes(folderNode.Nodes));
            }
            return deviceNodes;
        }

        /// <summary>
        /// Depth-first: subfolders are searched before this level's devices. Requiring the same
        /// ParentFolder tells apart the entries for one device that is listed in several folders.
        /// </summary>
        private DeviceTreeNode FindDeviceNode(IEnumerable<BaseTreeNode> nodes, Device device)
        {
            foreach (var folderNode in nodes.OfType<FolderTreeNode>())
            {
                var sameLevelNode = FindDeviceNode(folderNode.Nodes.OfType<BaseTreeNode>(), device);
                if (sameLevelNode != null)
                {
                    return sameLevelNode;
                }
            }
            return nodes.OfType<DeviceTreeNode>().FirstOrDefault(n => n.Device.Equals(device) && n.Device.ParentFolder.Equals(device.ParentFolder));
        }

        /// <summary>
        /// Returns every node for the FQID in the tree. A null FQID returns an empty list.
        /// </summary>
        private List<DeviceTreeNode> FindDeviceNodesFromFqid(IEnumerable<BaseTreeNode> nodes, FQID fqid)
        {
            if (fqid == null)
            {
                return new List<DeviceTreeNode>();
            }

            var deviceNodes = new List<DeviceTreeNode>();
            foreach (var node in nodes)
            {
                if (node is FolderTreeNode fNode)
                {
                    deviceNodes.AddRange(FindDeviceNodesFromFqid(fNode.Nodes.OfType<BaseTreeNode>(), fqid));
                }
                else if (node is DeviceTreeNode dNode)
                {
                    if (fqid.Equals(GetDeviceFqid(dNode.Device)))
                    {
                        deviceNodes.Add(dNode);
                    }
                }
            }
            return deviceNodes;
        }

        /// <summary>
        /// Throws when UserData is not an FQID; SetUpdateStatus, GetDeviceStatus, IsDeviceDisabled
        /// and FillChildren all pass this on.
        /// </summary>
        private FQID GetDeviceFqid(Device device)
        {
            if (device.UserData is FQID)
            {
                return (FQID)device.UserData;
            }
            else
            {
                throw new InvalidOperationException("Device missing FQID");
            }
        }

        /// <summary>
        /// Events may arrive on another thread. BeginInvoke posts the call back to the UI thread,
        /// where this method runs again. Only devices whose state was already queried are updated,
        /// matched by ObjectId. Failures are logged.
        /// </summary>
        private void DeviceStateService_DeviceStateChange(object sender, DeviceStateChangeEventArgs e)
        {
            if (IsDisposed || Disposing || !IsHandleCreated)
            {
                return;
            }
            try
            {
                if (InvokeRequired)
                {
                    try
                    {
                        BeginInvoke(new Action(() => DeviceStateService_DeviceStateChange(sender, e)));
                    }
                    catch (ObjectDisposedException)
                    {
                        // Happens if we are disposed after check above
                    }
                    catch (InvalidOperationException)
                    {
                        // Happens if handle is not created at begin invoke run time
                    }
                }
                else
                {
                    var fqid = deviceStateMap.Keys.FirstOrDefault(f => f.ObjectId == e.ObjectId);
                    if (fqid != null)
                    {
                        var newState = new FqidState(fqid, e.Status, e.IsDisabled);
                        deviceStateMap.AddOrUpdate(fqid, newState, (k, v) => newState);
                        var deviceTreeNodes = FindDeviceNodesFromFqid(treeView.Nodes.OfType<BaseTreeNode>(), fqid);
                        foreach (var deviceTreeNode in deviceTreeNodes)
                        {
                            deviceTreeNode.IsDeviceDisabled = newState.IsDisabled;
                            deviceTreeNode.DeviceStatus = newState.DeviceStatus;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Telvonex.LoggerRegistryConfig.Log.Error($"Failed to update tree node device state.", ex);
            }
        }

        /// <summary>
        /// Called because the tree uses OwnerDrawText. Selected text is blue with white text while
        /// the tree has focus and grey with black text when it does not; unselected nodes get a
        /// white background.
        /// </summary>
        private void TreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            bool isSelected = (e.State & TreeNodeStates.Selected) == TreeNodeStates.Selected;
            Font font = e.Node.NodeFont ?? e.Node.TreeView.Font;

            if (!e.Node.TreeView.Focused)
            {
                // The tree view is not focus
                e.Graphics.FillRectangle(new SolidBrush(isSelected ? DraraDex.Grey3 : Color.White), e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, isSelected ? Color.Black : DraraDex.Grey9, TextFormatFlags.Default);
            }
            else
            {
                e.Graphics.FillRectangle(new SolidBrush(isSelected ? DraraDex.Blue4 : Color.White), e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, isSelected ? Color.White : DraraDex.Grey9, TextFormatFlags.Default);
            }
        }

        private void CancelOrRefreshButton_Click(object sender, EventArgs e)
        {
            // The button text set by UpdateLoadingPanel decides whether this click refreshes or
            // cancels.
            if (cancelOrRefreshButton.Text == Properties.Resources.Refresh)
            {
                RefreshTreeAsync().Track(Tracker.Instance, "Refresh Device Tree View");
            }
            else
            {
                // After cancelling, the canceled run ends in RefreshTreeAsync's catch, which
                // switches the panel to the Refresh state. The button is disabled until then.
                cancelOrRefreshButton.Enabled = false;
                cts.Cancel();
                cts = new CancellationTokenSource();
            }
        }

        #endregion

        #region disposing
        /// <summary>
        /// Unsubscribes from the singleton service, cancels any running load and disposes the
        /// semaphore; RefreshTreeAsync checks IsDisposed before releasing it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();

                DeviceStateService.Instance.DeviceStateChange -= DeviceStateService_DeviceStateChange;

                cts?.Cancel();
                cts?.Dispose();
                rootConfigurationSemaphore?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.TableLayoutPanel loadingPanel;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Label loadingLabel;
        private System.Windows.Forms.Button cancelOrRefreshButton;

        /// <summary>
        /// Layout and resource setup. It wires DrawNode to TreeView_DrawNode and turns off
        /// HideSelection so the selection stays visible without focus. Image keys are assigned by
        /// index in the ImageList.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceTreeViewControl));
            this.treeView = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.loadingPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.loadingLabel = new System.Windows.Forms.Label();
            this.cancelOrRefreshButton = new System.Windows.Forms.Button();
            this.loadingPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView.HideSelection = false;
            this.treeView.ImageList = this.imageList;
            this.treeView.Name = "treeView";
            this.treeView.ShowNodeToolTips = true;
            this.treeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.TreeView_DrawNode);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Folder_16x16.png");
            this.imageList.Images.SetKeyName(1, "Waiting_16x16.png");
            this.imageList.Images.SetKeyName(2, "Camera_16x16.png");
            this.imageList.Images.SetKeyName(3, "CameraConnected_16x16.png");
            this.imageList.Images.SetKeyName(4, "CameraDisconnected_16x16.png");
            this.imageList.Images.SetKeyName(5, "CameraDisabled_16x16.png");
            this.imageList.Images.SetKeyName(6, "Speaker_16x16.png");
            this.imageList.Images.SetKeyName(7, "SpeakerConnected_16x16.png");
            this.imageList.Images.SetKeyName(8, "SpeakerDisconnected_16x16.png");
            this.imageList.Images.SetKeyName(9, "SpeakerDisabled_16x16.png");
            this.imageList.Images.SetKeyName(10, "Radar_16x16.png");
            this.imageList.Images.SetKeyName(11, "RadarConnected_16x16.png");
            this.imageList.Images.SetKeyName(12, "RadarDisconnected_16x16.png");
            this.imageList.Images.SetKeyName(13, "RadarDisabled_16x16.png");
            this.imageList.Images.SetKeyName(14, "TelvonexDevices_16x16.png");
            this.imageList.Images.SetKeyName(15, "TelvonexDevicesConnected_16x16.png");
            this.imageList.Images.SetKeyName(16, "TelvonexDevicesDisconnected_16x16 .png");
            this.imageList.Images.SetKeyName(17, "TelvonexDevicesDisabled_16x16.png");
            this.imageList.Images.SetKeyName(18, "UpdateBlue_16x16.png");
            this.imageList.Images.SetKeyName(19, "OutputDevice_16x16.png");
            this.imageList.Images.SetKeyName(20, "OutputDeviceConnected_16x16.png");
            this.imageList.Images.SetKeyName(21, "OutputDeviceDisconnected_16x16.png");
            this.imageList.Images.SetKeyName(22, "OutputDeviceDisabled_16x16.png");
            // 
            // loadingPanel
            // 
            resources.ApplyResources(this.loadingPanel, "loadingPanel");
            this.loadingPanel.Controls.Add(this.pictureBox, 0, 0);
            this.loadingPanel.Controls.Add(this.loadingLabel, 1, 0);
            this.loadingPanel.Controls.Add(this.cancelOrRefreshButton, 2, 0);
            this.loadingPanel.Name = "loadingPanel";
            // 
            // pictureBox
            // 
            this.pictureBox.Image = global::CameraAssistantExtension.Properties.Resources.Loader;
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // loadingLabel
            // 
            resources.ApplyResources(this.loadingLabel, "loadingLabel");
            this.loadingLabel.Name = "loadingLabel";
            // 
            // cancelOrRefreshButton
            // 
            resources.ApplyResources(this.cancelOrRefreshButton, "cancelOrRefreshButton");
            this.cancelOrRefreshButton.Name = "cancelOrRefreshButton";
            this.cancelOrRefreshButton.UseVisualStyleBackColor = true;
            this.cancelOrRefreshButton.Click += new System.EventHandler(this.CancelOrRefreshButton_Click);
            // 
            // DeviceTreeViewControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.loadingPanel);
            this.Controls.Add(this.treeView);
            this.Name = "DeviceTreeViewControl";
            this.loadingPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
