/*
 * Shows a scrollable list of device controls, grouped under folder headers and narrowed by
 * filters. LoadDevices builds one hidden DeviceControl per device on a background task, then
 * installs the list on the UI thread and calls UpdateDeviceList. UpdateDeviceList filters, sorts
 * and groups on a background task, then lays out rows on the UI thread. Status and update flags
 * reported at any time are kept in two dictionaries and copied onto controls when a load finishes.
 * Selection is tracked through each control's OnSelected event and reported once per device
 * change. IconButton is a flat button that brightens or darkens its image while hovered or
 * pressed.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.DeviceBrowser.CameraAssistant;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Rows live in a one-column table panel; the info label shares that panel and shows progress,
    /// "too many" or "no devices" text.
    /// </summary>
    internal class DeviceTreeView : UserControl, ISupportTheme
    {
        /// <summary>
        /// Filter results with more entries than this hide every device; exactly 200 are still
        /// shown.
        /// </summary>
        private const int DisplayedDevicesLimit = 200;
        private Theme theme = new Theme();
        private List<DeviceControl> deviceControlList;
        private List<IDeviceFilter> filterList;
        private DeviceTextFilter textFilter;
        /// <summary>
        /// Keyed by Device, so a status reported before or during a load survives until the new
        /// controls exist and is copied onto them.
        /// </summary>
        private Dictionary<Device, DeviceStatus> deviceStatusMap;
        private Dictionary<Device, bool> deviceIsUpdateMap;

        /// <summary>
        /// Typed as Control, so SelectedDevice and Node_OnSelected check for DeviceControl before
        /// reading Device.
        /// </summary>
        private Control selectedNode;
        /// <summary>
        /// Holds a selection requested before the first load; the load continuation applies it once
        /// and clears it.
        /// </summary>
        private Device preSelectedDevice;
        private DeviceTreeViewInfoLabel infoLabel;
        /// <summary>
        /// Header cache, one per distinct group name; headers are hidden, not removed, when a group
        /// disappears.
        /// </summary>
        private List<DeviceTreeGroupHeader> groupControls;
        private DoubleBufferedTableLayoutPanel tableLayoutPanel;
        private IContainer components = null;

        public DeviceTreeView()
        {
            InitializeComponent();
            textFilter = new DeviceTextFilter(string.Empty);
            deviceStatusMap = new Dictionary<Device, DeviceStatus>();
            deviceIsUpdateMap = new Dictionary<Device, bool>();

            // The scroll settings are changed while AutoScroll is off and it is switched back on
            // afterwards, so they take effect when auto scrolling resumes.
            tableLayoutPanel.HorizontalScroll.Maximum = 0;
            tableLayoutPanel.AutoScroll = false;
            tableLayoutPanel.VerticalScroll.Visible = false;
            tableLayoutPanel.AutoScroll = true;

            infoLabel = new DeviceTreeViewInfoLabel(true);
            tableLayoutPanel.Controls.Add(infoLabel);

            groupControls = new List<DeviceTreeGroupHeader>();
            ApplyTheme(theme);
        }

        #region Public properties

        public event EventHandler OnDeviceSelected;
        public event ContextMenuStripNeededEventHandler OnContextMenuNeeded;

        /// <summary>
        /// Returns null when nothing is selected or the selected node is not a DeviceControl.
        /// </summary>
        public Device SelectedDevice
        {
            get
            {
                return selectedNode is DeviceControl ? (selectedNode as DeviceControl).Device : null as Device;
            }

            set
            {
                // Once a list exists, only a visible control for the device can be selected; a
                // hidden or missing one leaves the selection unchanged.
                if (deviceControlList != null)
                {
                    var dc = deviceControlList.FirstOrDefault(d => d.Device == value && d.Visible);
                    if (dc != null)
                    {
                        dc.IsSelected = true;
                    }
                }
                else
                {
                    preSelectedDevice = value;
                }
            }
        }
        #endregion

        #region ISupportTheme
        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            BackColor = theme.BackColor;

            infoLabel.ApplyTheme(theme);

            if (deviceControlList != null)
            {
                foreach (var item in deviceControlList)
                {
                    item.ApplyTheme(theme);
                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Reloading empties both status maps, puts the progress label back alone in the panel and
        /// disposes the old controls before new ones are built.
        /// </summary>
        public void LoadDevices(IEnumerable<Device> deviceList)
        {
            if (deviceControlList != null)
            {
                deviceStatusMap.Clear();
                deviceIsUpdateMap.Clear();

                tableLayoutPanel.Controls.Clear();
                infoLabel.ShowProgress = true;
                tableLayoutPanel.Controls.Add(infoLabel);

                // UnloadDeviceControls empties the current list in place, so until the
                // continuation runs FindDeviceControl finds nothing and status calls only update
                // the maps.
                UnloadDeviceControls();
            }

            infoLabel.ShowProgress = true;

            var dcList = new List<DeviceControl>();

            // Controls are created hidden with both handlers attached; UpdateDeviceList decides
            // later which ones become visible.
            Task.Factory.StartNew(
                () =>
                {
                    foreach (var device in deviceList)
                    {
                        var newDeviceControl = new DeviceControl(device);
                        newDeviceControl.Visible = false;
                        newDeviceControl.OnSelected += Node_OnSelected;
                        newDeviceControl.OnContextMenuNeeded += DeviceControl_OnContextMenuNeeded;
                        dcList.Add(newDeviceControl);
                    }
                },
                CancellationToken.None,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default)
            .ContinueWith(
                a => Tracker.TrackTaskResult(a, "Load device tree", new Action(() =>
                {
                    deviceControlList = dcList;
                    ApplyTheme(theme);
                    if (preSelectedDevice != null)
                    {
                        var dc = deviceControlList.FirstOrDefault(d => d.Device == preSelectedDevice);
                        preSelectedDevice = null;
                        if (dc != null)
                        {
                            dc.IsSelected = true;
                        }
                    }

                    // Copies statuses that were stored in the maps while the controls were being
                    // built.
                    foreach (var item in deviceControlList)
                    {
                        if (deviceIsUpdateMap.ContainsKey(item.Device))
                        {
                            item.IsUpdate = deviceIsUpdateMap[item.Device];
                        }

                        if (deviceStatusMap.ContainsKey(item.Device))
                        {
                            item.DeviceStatus = deviceStatusMap[item.Device];
                        }
                    }
                    UpdateDeviceList();
                })
            ),
            TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Every filter must match for a device to stay, and the text filter is appended as one
        /// more such filter.
        /// </summary>
        public void SetFilters(IEnumerable<IDeviceFilter> filterList, string text)
        {
            this.filterList = filterList.ToList();
            textFilter.Text = text;
            if (textFilter.Text != null) { this.filterList.Add(textFilter); }
            UpdateDeviceList();
        }

        /// <summary>
        /// The flag is stored even when no control exists yet; BeginInvoke moves the control update
        /// onto the UI thread and needs the window handle to exist.
        /// </summary>
        public void SetUpdateStatus(Device device, bool isUpdate)
        {
            deviceIsUpdateMap[device] = isUpdate;
            var deviceControl = FindDeviceControl(device);
            if (deviceControl != null)
            {
                BeginInvoke(
                    new Action(() => deviceControl.IsUpdate = isUpdate)
                );
            }
        }

        public void UpdateDeviceStatus(Device device, DeviceStatus status)
        {
            deviceStatusMap[device] = status;
            var deviceControl = FindDeviceControl(device);
            if (deviceControl != null)
            {
                BeginInvoke(
                    new Action(() => deviceControl.DeviceStatus = status)
                );
            }
        }

        /// <summary>
        /// Only resets the controls; the status maps keep their entries and are reapplied after the
        /// next load.
        /// </summary>
        public void ResetStatus()
        {
            deviceControlList.ForEach(dc => dc.IsUpdate = false);
            deviceControlList.ForEach(dc => dc.DeviceStatus = DeviceStatus.Unknown);
        }
        #endregion

        #region Non-public methods
        /// <summary>
        /// Device controls are disposed here as well, because controls that were never added to the
        /// panel are not owned by it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) { components.Dispose(); }
                UnloadDeviceControls();
            }
            base.Dispose(disposing);
        }

        private void UnloadDeviceControls()
        {
            if (deviceControlList != null)
            {
                deviceControlList.ForEach(dc => { dc.Dispose(); });
                deviceControlList.Clear();
            }
        }

        /// <summary>
        /// Compares Device references; returns null before the first load or while a reload is
        /// building controls.
        /// </summary>
        private DeviceControl FindDeviceControl(Device device)
        {
            return deviceControlList?.FirstOrDefault(dc => dc.Device == device);
        }

        #region Filtering
        /// <summary>
        /// A device passes when every filter in filterList matches it, checked in list order and
        /// stopping at the first miss; with no filters set, the whole list is used and the sort
        /// reorders deviceControlList itself.
        /// </summary>
        private void UpdateDeviceList()
        {
            if (deviceControlList == null) { return; }
            List<DeviceControl> filteredDeviceList = null;
            List<IGrouping<FolderData, DeviceControl>> folderGroupList = null;

            Task.Factory.StartNew(
                () =>
                {
                    if (filterList != null)
                    {
                        filteredDeviceList = new List<DeviceControl>();
                        foreach (var item in deviceControlList)
                        {
                            bool isMatch = true;
                            foreach (var listItem in filterList)
                            {
                                if (!listItem.IsMatch(item.Device))
                                {
                                    isMatch = false;
                                    break;
                                }
                            }
                            if (isMatch)
                            {
                                filteredDeviceList.Add(item);
                            }
                        }
                    }
                    else
                    {
                        filteredDeviceList = deviceControlList;
                    }

                    // Ordinal position comes from string.CompareTo on Name, so devices appear
                    // alphabetically within each group.
                    filteredDeviceList.Sort((a, b) => { return (a.Device.Name.CompareTo(b.Device.Name)); });

                    // The group key is the first related folder whose name contains the filter
                    // text, ignoring case; with empty text every key is null, so all devices form
                    // one unnamed group.
                    folderGroupList = filteredDeviceList.GroupBy(d => d.Device.RelatedFolders.FirstOrDefault(f => !string.IsNullOrEmpty(textFilter.Text) && f.Name.ToLower().Contains(textFilter.Text.ToLower())))
                        .ToList();
                    // Null-keyed groups sort after named ones. Both keys are checked for null, so
                    // CompareTo is only called with two named keys.
                    folderGroupList.Sort((IGrouping<FolderData, DeviceControl> a, IGrouping<FolderData, DeviceControl> b) => { return a.Key == null ? (b.Key == null ? 0 : 1) : (b.Key == null ? -1 : a.Key.CompareTo(b.Key)); });
                },
                CancellationToken.None,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default)
            .ContinueWith(
                a => Tracker.TrackTaskResult(a, "Filter device tree", new Action(() =>
                {
                    // Over the limit, every device is hidden and the selection is left as it was.
                    if (filteredDeviceList.Count > DisplayedDevicesLimit)
                    {
                        tableLayoutPanel.SuspendLayout();
                        deviceControlList.ForEach(dc => dc.Visible = false);
                        infoLabel.ShowInfoText("Too many devices.\nTry to refine your search!");
                        infoLabel.Visible = true;
                        tableLayoutPanel.ResumeLayout();
                    }
                    else
                    {
                        infoLabel.Visible = false;
                        tableLayoutPanel.SuspendLayout();
                        // Hides devices that failed the filter and every header; the loop below
                        // shows only the ones it places.
                        deviceControlList.Where(dc => !filteredDeviceList.Contains(dc)).ToList().ForEach(dc => dc.Visible = false);
                        groupControls.ForEach(gc => gc.Visible = false);

                        // Counts headers and devices together, so each visible control gets its
                        // own row in display order.
                        int row = 0;

                        foreach (var folderGroup in folderGroupList)
                        {
                            // A null key or path gives an empty name; a path such as "Site/Floor1"
                            // becomes "Site ➔ Floor1".
                            var groupName = folderGroup.Key?.PathName != null ? folderGroup.Key?.PathName.Replace("/", " ➔ ") : string.Empty;
                            var groupControl = GetGroupControl(groupName, folderGroup.Count());
                            // A lone group with an unnamed key gets no header, so an empty search
                            // shows a flat list.
                            if (folderGroupList.Count() > 1 || !string.IsNullOrEmpty(folderGroup?.Key?.Name))
                            {
                                groupControl.Visible = true;
                                // Controls already in the panel are only moved with SetRow, which
                                // keeps them from being added twice.
                                if (!tableLayoutPanel.Controls.Contains(groupControl))
                                {
                                    tableLayoutPanel.Controls.Add(groupControl, 0, row++);
                                }
                                else
                                {
                                    tableLayoutPanel.SetRow(groupControl, row++);
                                }
                            }

                            foreach (var dc in folderGroup)
                            {
                                dc.Visible = true;
                                if (!tableLayoutPanel.Controls.Contains(dc))
                                {
                                    tableLayoutPanel.Controls.Add(dc, 0, row++);
                                }
                                else
                                {
                                    tableLayoutPanel.SetRow(dc, row++);
                                }
                            }
                        }
                        tableLayoutPanel.ResumeLayout();
                        UpdateDeviceSelection();
                    }

                    // Workaround because scroll bars don't appear sometimes
                    tableLayoutPanel.AutoScroll = false;
                    tableLayoutPanel.AutoScroll = true;
                    UpdateScrollBarMargin();
                })
            ),
            TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Looks up a cached header by exact name, creating and caching one on a miss, and always
        /// updates its count.
        /// </summary>
        private DeviceTreeGroupHeader GetGroupControl(string groupName, int count)
        {
            var groupControl = groupControls.FirstOrDefault(g => g.GroupName == groupName);
            if (groupControl == null)
            {
                Log.Debug("Created new group control: " + groupName);
                groupControl = new DeviceTreeGroupHeader(groupName, theme);
                groupControls.Add(groupControl);
            }
            groupControl.Count = count;
            return groupControl;
        }
        #endregion

        /// <summary>
        /// Does nothing while the view is hidden; VisibleChanged calls it again when the view is
        /// shown.
        /// </summary>
        private void UpdateDeviceSelection()
        {
            if (Visible)
            {
                if (deviceControlList == null)
                {
                    return;
                }

                if (!deviceControlList.Any(d => d.Visible))
                {
                    infoLabel.ShowInfoText("No devices found");
                    infoLabel.Visible = true;
                }
                else if (!deviceControlList.Any(dc => dc.Visible && dc.IsSelected))
                {
                    // Chooses the first visible DeviceControl in the panel's Controls collection
                    // order, which follows when controls were added, not their current row.
                    foreach (var control in tableLayoutPanel.Controls)
                    {
                        if ((control as Control).Visible && control is DeviceControl)
                        {
                            (control as DeviceControl).IsSelected = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reserves 8 pixels on the right while the vertical scroll bar is shown and none
        /// otherwise.
        /// </summary>
        private void UpdateScrollBarMargin()
        {
            Padding p = tableLayoutPanel.Padding;
            p.Right = tableLayoutPanel.VerticalScroll.Visible ? 8 : 0;
            tableLayoutPanel.Padding = p;
        }

        /// <summary>
        /// Forwards the child's request with this view as sender; exceptions from subscribers are
        /// tracked and not passed back to the child.
        /// </summary>
        private void DeviceControl_OnContextMenuNeeded(object sender, ContextMenuStripNeededEventArgs args)
        {
            try
            {
                if (OnContextMenuNeeded != null)
                {
                    OnContextMenuNeeded(this, args);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Clicking the already selected control returns early; otherwise the old control is
        /// deselected before the new one is marked and stored.
        /// </summary>
        private void Node_OnSelected(object sender, EventArgs e)
        {
            try
            {
                if (selectedNode == sender)
                {
                    return;
                }

                Device oldSelectedDevice = null;

                if (selectedNode is DeviceControl)
                {
                    DeviceControl dc = selectedNode as DeviceControl;
                    dc.IsSelected = false;
                    oldSelectedDevice = dc.Device;
                }

                if (sender is DeviceControl)
                {
                    DeviceControl dc = sender as DeviceControl;
                    dc.IsSelected = true;
                    selectedNode = dc;

                    // Raises OnDeviceSelected only when the Device differs, so a new control for
                    // the same Device after a reload is selected without an event.
                    if (oldSelectedDevice != dc.Device)
                    {
                        if (OnDeviceSelected != null)
                        {
                            OnDeviceSelected(this, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
        #region Event handlers

        private void DeviceTreeView_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                UpdateDeviceSelection();
            }
        }

        private void DeviceTreeView_Resize(object sender, EventArgs e)
        {
            UpdateScrollBarMargin();
        }
        #endregion

        #region Designer code
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new DoubleBufferedTableLayoutPanel();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(200, 324);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // DeviceTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "DeviceTreeView";
            this.Size = new System.Drawing.Size(200, 324);
            this.VisibleChanged += new System.EventHandler(this.DeviceTreeView_VisibleChanged);
            this.Resize += new System.EventHandler(this.DeviceTreeView_Resize);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }

    /// <summary>
    /// The four mouse overrides set the hover and pressed flags and call Invalidate so OnPaint
    /// redraws with GetIcon's image.
    /// </summary>
    internal class IconButton : Button
    {
        private bool isDown = false;
        private bool isHover = false;

        public IconButton() { }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs mevent)
        {
            isDown = true;
            base.OnMouseDown(mevent);
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            isHover = true;
            base.OnMouseEnter(e);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            isHover = false;
            base.OnMouseLeave(e);
            Invalidate();
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs mevent)
        {
            isDown = false;
            base.OnMouseUp(mevent);
            Invalidate();
        }

        /// <summary>
        /// Fills the whole bounds with BackColor, then centres the image without scaling; a 24×24
        /// image on a 32×32 button inflates the rectangle by −4 each way to (4, 4, 24, 24).
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            var br = new SolidBrush(BackColor);
            var r = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
            e.Graphics.FillRectangle(br, r);

            if (Image != null)
            {
                // Integer division drops odd pixels, so an odd size difference sits the image one
                // pixel toward the top left.
                r.Inflate((Image.Width - Bounds.Width) / 2, (Image.Height - Bounds.Height) / 2);
                e.Graphics.DrawImageUnscaledAndClipped(GetIcon(), r);
            }
        }

        /// <summary>
        /// Hover is checked first, so a button pressed with the pointer over it shows the 1.25
        /// brightened image; the 0.8 image appears only while pressed after the pointer has left.
        /// </summary>
        private Image GetIcon()
        {
            if (isHover)
            {
                return ImageManipulator.AdjustBrightness(Image, 1.25);
            }
            else if (isDown)
            {
                return ImageManipulator.AdjustBrightness(Image, 0.8);
            }
            return Image;
        }
    }
}
