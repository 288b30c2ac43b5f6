/*
 * Shows the site controller status for a recording server and offers a button to add devices. The
 * ScData setter rebuilds the info label and picks one of three states from its flags: access
 * denied, unreachable, or up and running. In the running state, a large loader is shown until
 * devices have been read; after that, the donut and the add button appear. NotAddedDeviceList
 * drives the warning panel and the all-synchronized check icon. The add button raises
 * AddDevicesToMilestone and leaves a small loader in pictureBoxSyncState. That loader is replaced
 * only by a later ScData or NotAddedDeviceList assignment.
 */
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.SystemOverview.SiteController.Data;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    internal class AddDevices : UserControl
    {
        private RecServerScData scData;
        private List<Device> notAddedDevices;
        private Button addDevicesButton;
        private TableLayoutPanel tableLayoutPanel1;
        private CircularProgressBar devicesDonut;
        private PictureBox pictureBoxSyncState;
        private Label siteControllerInfoLabel;
        private DeviceWarningPanel deviceWarningPanel;
        private PictureBox largeLoaderPictureBox;
        private ToolTip toolTip;
        private System.ComponentModel.IContainer components = null;

        public AddDevices()
        {
            InitializeComponent();

            SetForegroundColors(DraraDex.Grey7);

            // Set after SetForegroundColors, so the button ends with white text instead of Grey7.
            addDevicesButton.BackColor = DraraDex.Blue4;
            addDevicesButton.ForeColor = Color.White;

            devicesDonut.SetTextColor(DraraDex.Grey7);
            devicesDonut.DisplayText = true;
            devicesDonut.Thickness = 30;
            // Replaces the palette and the thickness of 90 that InitializeComponent gave the
            // donut.
            devicesDonut.Palette = new Color[] { DraraDex.Blue4, DraraDex.Red, DraraDex.Grey3 };
            devicesDonut.DisplayText = true;
            devicesDonut.Thickness = 30;
        }

        /// <summary>
        /// Raised only from the button click, with this control as sender; the control does not add
        /// anything itself.
        /// </summary>
        public event EventHandler AddDevicesToMilestone;

        public RecServerScData ScData
        {
            get => scData;
            // The label text is assigned anew and the state methods then append one line to it, so
            // repeated assignments do not pile up text. When Sites is null, nothing changes and
            // the previous display stays.
            set
            {
                scData = value;
                if (scData.Organization.Sites != null)
                {
                    // This yields, for example, "Version: v\nOrganization: o\n", and then the
                    // count or the error line follows.
                    siteControllerInfoLabel.Text = Properties.Resources.Version + ": " + scData.Organization.Sites.Version + Environment.NewLine + Properties.Resources.Organization + ": " + scData.Organization.Name + Environment.NewLine;

                    // Access denied is tested first, so when both flags are set, the access-denied
                    // message is shown.
                    if (scData.AccessDenied)
                    {
                        SiteControllerAccessDenied();
                    }
                    else if (scData.Unreachable)
                    {
                        SiteControllerUnreachable();
                    }
                    else
                    {
                        SiteControllerUpAndRunning();
                    }
                }
            }
        }

        public List<Device> NotAddedDeviceList
        {
            get => notAddedDevices;
            // Null and empty both hide the panel, but only an empty list shows the check icon; a
            // non-empty list shows the warning instead.
            set
            {
                notAddedDevices = value;
                if (notAddedDevices == null)
                {
                    deviceWarningPanel.Visible = false;
                }
                else if (notAddedDevices.Any())
                {
                    deviceWarningPanel.ShowWarning(notAddedDevices);
                }
                else
                {
                    deviceWarningPanel.Visible = false;
                    SetAllSynchronizedIcon();
                }
            }
        }


        private void SiteControllerUpAndRunning()
        {
            // Appends the count of devices already part of the site as the third line of the
            // label.
            siteControllerInfoLabel.Text += Properties.Resources.AddedDevices + ": " + scData.Organization.Sites.DevicesPartOfSiteCount.ToString();
            addDevicesButton.Visible = true;
            devicesDonut.Visible = true;
            addDevicesButton.Enabled = true;
            pictureBoxSyncState.Visible = false;           

            // Until devices are read, the visible and enabled settings above are replaced by the
            // large loader alone.
            if (scData.HasReadDevices)
            {
                SiteControllerHasReadDevices();
            }
            else
            {
                largeLoaderPictureBox.Visible = true;
                addDevicesButton.Visible = false;
                devicesDonut.Visible = false;
                pictureBoxSyncState.Visible = false;
            }
        }

        private void SiteControllerHasReadDevices()
        {
            largeLoaderPictureBox.Visible = false;
            if (scData?.Organization?.Sites != null)
            {
                // The button is enabled only when there are changes; with none, the check icon
                // signals that everything is synchronized.
                addDevicesButton.Enabled = scData.HasChanges;
                if (!scData.HasChanges)
                {
                    SetAllSynchronizedIcon();
                }
                // The donut receives three counts: devices part of the site, devices not added,
                // and the count of scData.MilestoneDevices.
                devicesDonut.UpdateProgress(scData.Organization.Sites.DevicesPartOfSiteCount, scData.DevicesNotAddedToSc, scData.MilestoneDevices.Count);
            }
        }

        /// <summary>
        /// Hides every device control and only appends the unreachable message;
        /// SiteControllerAccessDenied differs only in the resource text.
        /// </summary>
        private void SiteControllerUnreachable()
        {
            largeLoaderPictureBox.Visible = false;
            addDevicesButton.Visible = false;
            devicesDonut.Visible = false;
            pictureBoxSyncState.Visible = false;
            siteControllerInfoLabel.Text += Properties.Resources.EdgeHostUnreachable;
        }

        private void SiteControllerAccessDenied()
        {
            largeLoaderPictureBox.Visible = false;
            addDevicesButton.Visible = false;
            devicesDonut.Visible = false;
            pictureBoxSyncState.Visible = false;
            siteControllerInfoLabel.Text += Properties.Resources.NoAccessToSite;
        }

        private void AddDevicesButton_Click(object sender, EventArgs e)
        {
            deviceWarningPanel.Visible = false;
            // The button stays disabled until a ScData assignment reaches the running path, which
            // sets Enabled to HasChanges.
            addDevicesButton.Enabled = false;
            pictureBoxSyncState.Image = Properties.Resources.Loader;
            // Clears the synchronized tooltip that SetAllSynchronizedIcon may have left, so it
            // does not appear over the loader.
            this.toolTip.SetToolTip(this.pictureBoxSyncState, string.Empty);
            pictureBoxSyncState.Visible = true;
            AddDevicesToMilestone?.Invoke(this, EventArgs.Empty);
        }

        private void SetForegroundColors(Color color)
        {
            addDevicesButton.ForeColor = color;
        }

        private void SetAllSynchronizedIcon()
        {
            // The check image is colorized again on every call.
            pictureBoxSyncState.Image = ImageManipulator.Colorize(Properties.Resources.Check_16x16, DraraDex.Blue4);
            this.toolTip.SetToolTip(this.pictureBoxSyncState, Properties.Resources.AdmxEverythingIsSynchronized);
            pictureBoxSyncState.Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddDevices));
            addDevicesButton = new Button();
            tableLayoutPanel1 = new TableLayoutPanel();
            pictureBoxSyncState = new PictureBox();
            devicesDonut = new CircularProgressBar();
            siteControllerInfoLabel = new Label();
            deviceWarningPanel = new DeviceWarningPanel();
            largeLoaderPictureBox = new PictureBox();
            toolTip = new ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBoxSyncState).BeginInit();
            ((System.ComponentModel.ISupportInitialize)largeLoaderPictureBox).BeginInit();
            SuspendLayout();
            // 
            // addDevicesButton
            // 
            resources.ApplyResources(addDevicesButton, "addDevicesButton");
            addDevicesButton.BackColor = SystemColors.ActiveCaption;
            addDevicesButton.FlatAppearance.BorderColor = SystemColors.ActiveBorder;
            addDevicesButton.Name = "addDevicesButton";
            addDevicesButton.UseVisualStyleBackColor = false;
            addDevicesButton.Click += new EventHandler(AddDevicesButton_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(pictureBoxSyncState, 3, 2);
            tableLayoutPanel1.Controls.Add(addDevicesButton, 2, 2);
            tableLayoutPanel1.Controls.Add(devicesDonut, 1, 2);
            tableLayoutPanel1.Controls.Add(siteControllerInfoLabel, 0, 0);
            tableLayoutPanel1.Controls.Add(deviceWarningPanel, 0, 3);
            tableLayoutPanel1.Controls.Add(largeLoaderPictureBox, 0, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // pictureBoxSyncState
            // 
            resources.ApplyResources(pictureBoxSyncState, "pictureBoxSyncState");
            pictureBoxSyncState.BackColor = Color.Transparent;
            pictureBoxSyncState.Image = Properties.Resources.Loader;
            pictureBoxSyncState.Name = "pictureBoxSyncState";
            pictureBoxSyncState.TabStop = false;
            // 
            // devicesDonut
            // 
            resources.ApplyResources(devicesDonut, "devicesDonut");
            devicesDonut.Name = "devicesDonut";
            devicesDonut.Palette = new Color[] { Color.FromArgb(141, 198, 63), Color.FromArgb(237, 26, 59), Color.FromArgb(244, 244, 244) };
            devicesDonut.Thickness = 90;
            // 
            // siteControllerInfoLabel
            // 
            resources.ApplyResources(siteControllerInfoLabel, "siteControllerInfoLabel");
            tableLayoutPanel1.SetColumnSpan(siteControllerInfoLabel, 4);
            siteControllerInfoLabel.ForeColor = SystemColors.ControlDarkDark;
            siteControllerInfoLabel.Name = "siteControllerInfoLabel";
            // 
            // deviceWarningPanel
            // 
            resources.ApplyResources(deviceWarningPanel, "deviceWarningPanel");
            deviceWarningPanel.BackColor = Color.White;
            tableLayoutPanel1.SetColumnSpan(deviceWarningPanel, 4);
            deviceWarningPanel.Name = "deviceWarningPanel";
            // 
            // largeLoaderPictureBox
            // 
            resources.ApplyResources(largeLoaderPictureBox, "largeLoaderPictureBox");
            tableLayoutPanel1.SetColumnSpan(largeLoaderPictureBox, 4);
            largeLoaderPictureBox.Image = Properties.Resources.Loader;
            largeLoaderPictureBox.Name = "largeLoaderPictureBox";
            largeLoaderPictureBox.TabStop = false;
            // 
            // AddDevices
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(tableLayoutPanel1);
            Name = "AddDevices";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBoxSyncState).EndInit();
            ((System.ComponentModel.ISupportInitialize)largeLoaderPictureBox).EndInit();
            ResumeLayout(false);
        }
    }
}
