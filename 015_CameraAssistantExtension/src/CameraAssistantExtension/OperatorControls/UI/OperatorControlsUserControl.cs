/*
 * Shows the on-screen-control features of the cameras picked in the tree and hosts the feature
 * library editor, switching contentPanel between its pages with ShowContent. Picking a camera or a
 * group collects its cameras and calls LoadFeaturesAsync. That method cancels any earlier load,
 * reads the features the cameras share, and shows either the warning page or the feature list. The
 * warning page can continue without the unreachable cameras, which narrows selectedDevices. The
 * library page edits features, tests them on one of the loaded cameras and saves them through the
 * library service.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using Telvonex.Osc.Data;
using CameraAssistantExtension.Common.DeviceTreeView;
using CameraAssistantExtension.OperatorControls.Services;
using CameraAssistantExtension.OperatorControls.Services.Library;
using CameraAssistantExtension.OperatorControls.UI.OscLibrary;
using CameraAssistantExtension.Properties;
using VideoOS.Platform;

namespace CameraAssistantExtension.OperatorControls.UI
{
    /// <summary>
    /// The operator controls page: the camera tree on the left; on the right the welcome page until
    /// a camera or group is picked, then the on-screen-control features the picked cameras share,
    /// which can be turned on and off. The header and the add button open the feature library,
    /// where the administrator's own features are written, tested on a camera and kept.
    /// </summary>
    internal class OperatorControlsUserControl : UserControl
    {
        private readonly IFeatureService featureService = new FeatureService();
        private readonly IFeatureLibraryService featureLibraryService = new FeatureLibraryService();
        /// <summary>
        /// Replaced on every LoadFeaturesAsync. The old token is cancelled so that an earlier,
        /// slower load returns without showing its result.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// The cameras of the last picked node, minus any dropped on the warning page. The back
        /// link and the test control both work from this list.
        /// </summary>
        private List<Device> selectedDevices = new List<Device>();
        /// <summary>
        /// The feature open in the editor, or null for a new one. CreateFeatureFromInput and
        /// FillLibraryList both read it.
        /// </summary>
        private LibraryFeature selectedLibraryFeature;

        private DeviceTreeViewControl deviceTree;
        private MainHeader mainHeader;
        private SelectedNodeHeader selectedNodeHeader;
        private Panel contentPanel;
        private WelcomePage welcomePage;
        private DeviceWarningPanel deviceWarningPanel;
        private OscFeatureListControl featureListControl;
        private TableLayoutPanel libraryPanel;
        private FlowLayoutPanel libraryList;
        private TextBoxWithCue nameInput;
        private TextBoxWithCue infoInput;
        private TextBoxWithCue urlInput;
        private Button saveButton;
        private Button newButton;
        private LinkLabel backLink;
        private OscTestControl testControl;

        public OperatorControlsUserControl()
        {
            InitializeComponent();

            // Track reports a failure of the returned task to the tracker under the given name;
            // the handler does not wait for the task.
            deviceTree.OnNodeSelected += (s, e) => LoadSelectedNodeAsync().Track(Tracker.Instance, "Load operator controls");
            mainHeader.OpenLibrary += (s, e) => ShowLibrary();
            featureListControl.AddFeature += (s, e) => ShowLibrary();
            deviceWarningPanel.ContinueWithoutBadDevices += DeviceWarningPanel_ContinueWithoutBadDevices;
            testControl.TestFeature += (s, e) => TestFeatureAsync().Track(Tracker.Instance, "Test operator control");
            saveButton.Click += (s, e) => SaveFeature();
            newButton.Click += (s, e) => SelectLibraryFeature(null);
            // Leaving the library reloads the features for selectedDevices instead of restoring
            // the earlier page, so changes made in the library show.
            backLink.Click += (s, e) => LoadFeaturesAsync(selectedDevices).Track(Tracker.Instance, "Load operator controls");
            foreach (var input in new[] { nameInput, infoInput, urlInput })
            {
                // The save button is checked again both when a box's validation result changes and
                // when the user types.
                input.ValidationChanged += (s, e) => UpdateSaveButton();
                input.TextChangedByUser += (s, e) => UpdateSaveButton();
            }

            ShowContent(welcomePage);
        }

        /// <summary>
        /// The features last shown for the picked cameras.
        /// </summary>
        internal List<MultiDeviceFeatureState> FeatureStates { get; private set; } = new List<MultiDeviceFeatureState>();

        /// <summary>
        /// Reads the features the cameras share and shows them; cameras whose on-screen controls
        /// cannot be reached are named in a warning first.
        /// </summary>
        internal async Task LoadFeaturesAsync(List<Device> devices)
        {
            // The old token is cancelled before the new source is made, so a load still awaiting
            // returns at the cancellation check below without touching the page.
            cts.Cancel();
            cts = new CancellationTokenSource();
            var ct = cts.Token;
            selectedDevices = devices;
            // Set before the empty check, so an empty pick also clears the cameras of an earlier
            // pick from the test control.
            testControl.SetDeviceList(devices);

            if (!devices.Any())
            {
                ShowContent(welcomePage);
                return;
            }

            // The finally block makes Stop run even when the read throws or the load was
            // superseded.
            selectedNodeHeader.Start();
            try
            {
                var states = await featureService.GetInstalledFeaturesAsync(devices, ct);
                if (ct.IsCancellationRequested)
                {
                    return;
                }

                FeatureStates = states;
                // One feature state with any camera that lacks capabilities is enough to send the
                // whole pick to the warning page first.
                if (states.Any(s => s.GetDevicesWithoutCapabilities().Any()))
                {
                    deviceWarningPanel.ShowWarning(states);
                    ShowContent(deviceWarningPanel);
                }
                else
                {
                    featureListControl.SetFeatures(states);
                    ShowContent(featureListControl);
                }
            }
            finally
            {
                selectedNodeHeader.Stop();
            }
        }

        /// <summary>
        /// Runs the feature in the library editor on the camera picked in the test control.
        /// </summary>
        internal async Task TestFeatureAsync()
        {
            // With no camera picked in the test control, nothing runs and the previous result
            // stays shown.
            var fqid = testControl.SelectedDeviceFqid;
            if (fqid == null)
            {
                return;
            }
            var driver = new OscDeviceDriver(new DriverCommandSender(fqid));
            // The feature is built from the editor's current text, so unsaved edits are what gets
            // tested.
            testControl.TestResult = await featureService.TryExecuteFeatureOnDeviceAsync(CreateFeatureFromInput(), driver);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                cts.Cancel();
                cts.Dispose();
            }
            base.Dispose(disposing);
        }

        private async Task LoadSelectedNodeAsync()
        {
            var node = deviceTree.SelectedNode;
            if (node == null)
            {
                return;
            }

            selectedNodeHeader.SetNode(node);
            List<Device> devices;
            // Nodes that are neither a camera nor a group leave the current page in place,
            // although the header already shows them.
            if (node is DeviceTreeNode deviceNode)
            {
                devices = new List<Device> { deviceNode.Device };
            }
            else if (node is FolderTreeNode folderNode)
            {
                // A group acts on the cameras of the group and of its subgroups.
                await deviceTree.LoadFolderContentAsync(folderNode, int.MaxValue);
                // Distinct drops a camera that is listed more than once. Example: a group holding
                // A with a subgroup holding A and B gives A, B.
                devices = GetDevices(folderNode.Folder).Distinct().ToList();
            }
            else
            {
                return;
            }

            await LoadFeaturesAsync(devices);
        }

        private static IEnumerable<Device> GetDevices(Folder folder)
        {
            // Recursion walks every subgroup depth-first: the folder's own cameras come first,
            // then each subgroup's cameras in order.
            return folder.DeviceList.Concat(folder.FolderList.SelectMany(GetDevices));
        }

        private void DeviceWarningPanel_ContinueWithoutBadDevices(object sender, FeatureStateEventArgs e)
        {
            foreach (var state in e.FeatureStates)
            {
                state.RemoveDevicesWithoutCapabilities();
            }
            selectedDevices = selectedDevices.Where(d => !e.BadDevices.Contains(d)).ToList();
            testControl.SetDeviceList(selectedDevices);
            // Features left with no camera are not shown. Example: a feature that only a dropped
            // camera had ends with DeviceCount 0 and is filtered out.
            featureListControl.SetFeatures(e.FeatureStates.Where(s => s.DeviceCount > 0).ToList());
            ShowContent(featureListControl);
        }

        private void ShowContent(Control control)
        {
            // Pages are switched by visibility alone, and all of them stay in contentPanel.
            foreach (Control child in contentPanel.Controls)
            {
                child.Visible = child == control;
            }
        }

        #region Library

        private void ShowLibrary()
        {
            FillLibraryList();
            // Opening the library always starts with an empty editor for a new feature.
            SelectLibraryFeature(null);
            ShowContent(libraryPanel);
        }

        private void FillLibraryList()
        {
            libraryList.Controls.Clear();
            foreach (var feature in featureLibraryService.GetFeatureLibrary())
            {
                var item = new OscLibraryListItem(feature) { Width = libraryList.Width - 8 };
                // Matched by Name rather than by reference, so the feature picked before a refill
                // is still marked.
                item.IsSelected = selectedLibraryFeature != null && feature.Feature.Name == selectedLibraryFeature.Feature.Name;
                item.FeatureSelect += (s, e) => SelectLibraryFeature(((OscLibraryListItem)s).LibraryFeature);
                // Deleting empties the editor and rebuilds the list from the library, so the
                // deleted item disappears.
                item.FeatureDelete += (s, e) =>
                {
                    featureLibraryService.DeleteFeature(((OscLibraryListItem)s).LibraryFeature);
                    SelectLibraryFeature(null);
                    FillLibraryList();
                };
                // A visibility toggle is saved at once, without the Save button.
                item.FeatureVisibilityChanged += (s, e) => featureLibraryService.SaveFeature(((OscLibraryListItem)s).LibraryFeature);
                libraryList.Controls.Add(item);
            }
        }

        /// <summary>
        /// Shows a library feature in the editor (null starts a new one); the maker's own features
        /// are shown read-only.
        /// </summary>
        private void SelectLibraryFeature(LibraryFeature feature)
        {
            selectedLibraryFeature = feature;
            foreach (OscLibraryListItem item in libraryList.Controls)
            {
                item.IsSelected = item.LibraryFeature == feature;
            }

            // Null counts as editable, so a new feature can be typed.
            bool editable = feature == null || feature.Editable;
            nameInput.Text = feature?.Feature.NiceName;
            infoInput.Text = feature?.Feature.Info;
            urlInput.Text = feature?.Feature.RequestURL;
            nameInput.ReadOnly = infoInput.ReadOnly = urlInput.ReadOnly = !editable;
            saveButton.Visible = editable;
            // A test result from the previous feature is cleared.
            testControl.TestResult = null;
            UpdateSaveButton();
        }

        private Feature CreateFeatureFromInput()
        {
            // A read-only feature is used unchanged. Any other feature is built from the trimmed
            // text as a GET request and keeps the selected feature's Name. Example: with no
            // selection, null == false is false, so a new Feature with a null Name is built.
            var feature = selectedLibraryFeature?.Editable == false ? selectedLibraryFeature.Feature : new Feature
            {
                Name = selectedLibraryFeature?.Feature.Name,
                NiceName = nameInput.Text.Trim(),
                Info = infoInput.Text.Trim(),
                RequestType = RequestType.GET,
                RequestURL = urlInput.Text.Trim()
            };
            return feature;
        }

        private void SaveFeature()
        {
            // Saved features are always editable and visible. The object the service returns
            // becomes the selection, and the list is rebuilt around it.
            var saved = featureLibraryService.SaveFeature(new LibraryFeature(CreateFeatureFromInput()) { Editable = true, Visible = true });
            Tracker.Instance.TrackEvent("Operator control saved");
            selectedLibraryFeature = saved;
            FillLibraryList();
            SelectLibraryFeature(saved);
        }

        private void UpdateSaveButton()
        {
            // Validation alone lets an empty info box pass, but the name and the URL must also
            // hold text that is not blank. Example: a valid name and info with a URL of only
            // spaces leaves Save disabled.
            saveButton.Enabled = nameInput.IsValidated && infoInput.IsValidated && urlInput.IsValidated
                && !string.IsNullOrWhiteSpace(nameInput.Text) && !string.IsNullOrWhiteSpace(urlInput.Text);
        }

        #endregion

        /// <summary>
        /// In Panel2, mainHeader is added last and so docks first, taking the top edge.
        /// selectedNodeHeader docks below it and contentPanel fills the rest, so changing the order
        /// of the Adds changes the stacking.
        /// </summary>
        private void InitializeComponent()
        {
            deviceTree = new DeviceTreeViewControl();
            mainHeader = new MainHeader();
            selectedNodeHeader = new SelectedNodeHeader();
            contentPanel = new Panel();
            welcomePage = new WelcomePage();
            deviceWarningPanel = new DeviceWarningPanel();
            featureListControl = new OscFeatureListControl();
            libraryPanel = new TableLayoutPanel();
            libraryList = new FlowLayoutPanel();
            nameInput = new TextBoxWithCue();
            infoInput = new TextBoxWithCue();
            urlInput = new TextBoxWithCue();
            saveButton = new Button();
            newButton = new Button();
            backLink = new LinkLabel();
            testControl = new OscTestControl();
            var splitContainer = new SplitContainer();
            var editorPanel = new FlowLayoutPanel();
            SuspendLayout();

            deviceTree.Dock = DockStyle.Fill;
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.FixedPanel = FixedPanel.Panel1;
            // A new container is 150 px wide and would clamp the distance: it gets a width first.
            splitContainer.Width = 1000;
            splitContainer.SplitterDistance = 240;
            splitContainer.Panel1.Controls.Add(deviceTree);

            nameInput.Cue = Resources.OpCtrlsLibraryName;
            nameInput.Validation.Add(new NonEmptyValidation());
            nameInput.Validation.Add(new SpecialCharactersValidation());
            infoInput.Cue = Resources.OpCtrlsLibraryDescription;
            infoInput.Validation.Add(new SpecialCharactersValidation());
            urlInput.Cue = Resources.OpCtrlsLibraryUrl;
            urlInput.Validation.Add(new NonEmptyValidation());
            urlInput.Validation.Add(new PathValidation());
            saveButton.Text = Resources.OpCtrlsLibrarySave;
            newButton.Text = Resources.OpCtrlsLibraryNew;
            backLink.Text = Resources.OpCtrlsLibraryBack;
            backLink.LinkColor = DraraDex.Blue4;
            foreach (Control control in new Control[] { backLink, nameInput, infoInput, urlInput, saveButton, testControl })
            {
                control.Width = 420;
                editorPanel.Controls.Add(control);
            }
            editorPanel.FlowDirection = FlowDirection.TopDown;
            editorPanel.WrapContents = false;
            editorPanel.AutoScroll = true;
            editorPanel.Dock = DockStyle.Fill;
            libraryList.FlowDirection = FlowDirection.TopDown;
            libraryList.WrapContents = false;
            libraryList.AutoScroll = true;
            libraryList.Dock = DockStyle.Fill;
            libraryList.BackColor = Color.White;
            newButton.Dock = DockStyle.Fill;
            libraryPanel.ColumnCount = 2;
            libraryPanel.RowCount = 2;
            libraryPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 260));
            libraryPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            libraryPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));
            libraryPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            libraryPanel.Controls.Add(newButton, 0, 0);
            libraryPanel.Controls.Add(libraryList, 0, 1);
            libraryPanel.Controls.Add(editorPanel, 1, 0);
            libraryPanel.SetRowSpan(editorPanel, 2);

            foreach (Control control in new Control[] { welcomePage, deviceWarningPanel, featureListControl, libraryPanel })
            {
                control.Dock = DockStyle.Fill;
                contentPanel.Controls.Add(control);
            }
            contentPanel.Dock = DockStyle.Fill;
            selectedNodeHeader.Dock = DockStyle.Top;
            mainHeader.Dock = DockStyle.Top;
            splitContainer.Panel2.Controls.Add(contentPanel);
            splitContainer.Panel2.Controls.Add(selectedNodeHeader);
            splitContainer.Panel2.Controls.Add(mainHeader);

            Controls.Add(splitContainer);
            Name = "OperatorControlsUserControl";
            Size = new Size(900, 560);
            ResumeLayout(false);
        }
    }
}
