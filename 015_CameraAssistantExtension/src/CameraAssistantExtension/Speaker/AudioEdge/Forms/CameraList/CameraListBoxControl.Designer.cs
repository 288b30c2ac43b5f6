namespace CameraAssistantExtension.Speaker.AudioEdge.Forms.CameraList
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Telvonex.OptimizerCommon.Persistence;
    using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
    using Telvonex.OptimizerCommon.UI.Controls;
    using Telvonex.OptimizerCommon.UI.Elements;
    using Telvonex.OptimizerCommon.UI.Util;

    internal class CameraListBoxControl : UserControl
    {
        private readonly BindingList<ListBoxCamera> listBoxCameras = new BindingList<ListBoxCamera>();

        private readonly AudioEdgeConfigurationService relationService = new AudioEdgeConfigurationService();

        private IContainer components = null;

        private AudioEdgeZone activeZone;

        /// <summary>
        ///  Constructor for CameraListBoxControl.
        /// </summary>
        public CameraListBoxControl()
        {
            this.InitializeComponent();

            // Set the datasource of the list box to the binding list.
            this.cameraListBox.DataSource = this.listBoxCameras;
        }

        public event EventHandler SelectionChanged;

        [Browsable(false)]
        public AudioEdgeZone ActiveZone
        {
            get
            {
                return this.activeZone;
            }

            set
            {
                this.activeZone = value;
                this.PopulateListBox();
            }
        }

        /// <summary>
        /// Opens a new <see cref="DevicePickerForm"/> form to allow the user
        /// to choose new cameras that can be added to the active zone.
        /// </summary>
        /// <returns> True if the OK button was pressed, otherwise false.</returns>
        public bool OpenCameraPickerDialog()
        {
            DevicePickerForm pickerForm = new DevicePickerForm(
                Properties.Resources.SpeakerZoneAssociateCameras,
                new List<Guid>() { VideoOS.Platform.Kind.Camera },
                showEnableFilter: true,
                multiSelect: false,
                association: string.Empty,
                showMotionFilter: true)
            { StartPosition = FormStartPosition.CenterParent };

            if (pickerForm.ShowDialog() == DialogResult.OK)
            {
                List<string> zoneCameras = relationService.GetCamerasForZone(this.activeZone).ToList();
                foreach (var item in pickerForm.SelectedItems)
                {
                    try
                    {
                        if (zoneCameras.Contains(item.FQID.ObjectId.ToString()))
                        {
                            new InfoDisplay(string.Format(
                                Properties.Resources.SpeakerZoneCameraAssociated,
                                item.Name))
                            { }.ShowDialog();
                        }
                        else
                        {
                            this.relationService.AddCameraToZone(this.activeZone, item.FQID.ObjectId.ToString());
                        }
                    }
                    catch (MilestoneItemStoreServiceException e)
                    {
                        new InfoDisplay(Properties.Resources.AudioEdgeErrorAssociateCameraToZone)
                        { }.ShowDialog();
                        Telvonex.LoggerRegistryConfig.Log.Error("Error when adding camera to zone in database.", e);
                    }
                }

                this.PopulateListBox();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Populates the list box with cameras associated to the current active zone.
        /// </summary>
        public void PopulateListBox()
        {
            this.listBoxCameras.Clear();

            try
            {
                IEnumerable<string> cameras = this.relationService.GetCamerasForZone(this.ActiveZone);

                foreach (string cameraId in cameras)
                {
                    var camera = VideoOS.Platform.Configuration.Instance.GetItem(Guid.Parse(cameraId), VideoOS.Platform.Kind.Camera);

                    if (camera != null)
                    {
                        this.listBoxCameras.Add(new ListBoxCamera(camera.Name, cameraId));
                    }
                }
            }
            catch (MilestoneItemStoreServiceException e)
            {
                Telvonex.LoggerRegistryConfig.Log.Error("Error when populating list box with zone cameras.", e);
            }
        }

        /// <summary>
        /// Removes selected cameras from the list box, i.e., from the active zone.
        /// </summary>
        public void RemoveCameras()
        {
            this.cameraListBox.SelectedItems.Cast<ListBoxCamera>().ToList().ForEach(selectedCamera =>
            {
                this.listBoxCameras.Remove(selectedCamera);
                this.relationService.RemoveCameraFromZone(this.ActiveZone, selectedCamera.CameraId);
            });
        }

        private void CameraListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                this.SelectionChanged?.Invoke(!(this.cameraListBox.SelectedIndex == -1), EventArgs.Empty);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void CameraListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }

            e.DrawBackground();
            Graphics g = e.Graphics;

            const TextFormatFlags Flags = TextFormatFlags.VerticalCenter |
                                          TextFormatFlags.PreserveGraphicsClipping |
                                          TextFormatFlags.LeftAndRightPadding;

            Brush brush = (e.State & DrawItemState.Selected) == DrawItemState.Selected ? new SolidBrush(DraraDex.Blue4) : new SolidBrush(e.BackColor);
            g.FillRectangle(brush, e.Bounds);

            System.Windows.Forms.TextRenderer.DrawText(e.Graphics,
                                        this.cameraListBox.GetItemText(this.cameraListBox.Items[e.Index]),
                                        this.Font,
                                        e.Bounds,
                                        (e.State & DrawItemState.Selected) == DrawItemState.Selected ? Color.White : this.ForeColor,
                                        Flags);

            e.DrawFocusRectangle();
        }

        private void ContextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            try
            {
                if (this.cameraListBox.SelectedItems.Count > 0)
                {
                    var toolstrips = this.cameraContextMenu.Items.Cast<ToolStripItem>().ToList();
                    toolstrips.ForEach(toolstrip => toolstrip.Enabled = true);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        private void RemoveCamerasToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.RemoveCameras();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CameraListBoxControl));
            this.cameraListBox = new ListBox();
            this.cameraContextMenu = new ContextMenuStrip(this.components);
            this.removeCamerasToolStripMenuItem = new ToolStripMenuItem();
            this.cameraContextMenu.SuspendLayout();
            this.SuspendLayout();

            // cameraListBox
            this.cameraListBox.BackColor = SystemColors.Window;
            this.cameraListBox.BorderStyle = BorderStyle.None;
            this.cameraListBox.ContextMenuStrip = this.cameraContextMenu;
            this.cameraListBox.DisplayMember = "Name";
            resources.ApplyResources(this.cameraListBox, "cameraListBox");
            this.cameraListBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.cameraListBox.FormattingEnabled = true;
            this.cameraListBox.Name = "cameraListBox";
            this.cameraListBox.SelectionMode = SelectionMode.MultiExtended;
            this.cameraListBox.ValueMember = "CameraFqid";
            this.cameraListBox.DrawItem += new DrawItemEventHandler(this.CameraListBox_DrawItem);
            this.cameraListBox.SelectedValueChanged += new EventHandler(this.CameraListBox_SelectedValueChanged);

            // cameraContextMenu
            this.cameraContextMenu.Items.AddRange(new ToolStripItem[] {
                this.removeCamerasToolStripMenuItem});
            this.cameraContextMenu.Name = "contextMenuStrip1";
            resources.ApplyResources(this.cameraContextMenu, "cameraContextMenu");
            this.cameraContextMenu.Opening += new CancelEventHandler(this.ContextMenuStrip1_Opening);

            // removeCamerasToolStripMenuItem
            resources.ApplyResources(this.removeCamerasToolStripMenuItem, "removeCamerasToolStripMenuItem");
            this.removeCamerasToolStripMenuItem.Name = "removeCamerasToolStripMenuItem";
            this.removeCamerasToolStripMenuItem.Click += new EventHandler(this.RemoveCamerasToolStripMenuItem_Click);

            // CameraListBoxControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.cameraListBox);
            this.Name = "CameraListBoxControl";
            this.cameraContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private ListBox cameraListBox;

        private ContextMenuStrip cameraContextMenu;

        private ToolStripMenuItem removeCamerasToolStripMenuItem;
    }
}
