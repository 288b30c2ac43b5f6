/*
 * Groups machine panels under a titled, coloured bar that can be expanded or collapsed. Panels are
 * held twice, in machineInfoPanels and as children of flowLayoutPanel1, and AddMachineInfoPanel
 * and ClearPanels change both together. Filtering walks the list and toggles each panel's
 * visibility, while refresh and site-controller updates walk the flow panel's children.
 * FindMachinePanel matches a panel by its Name against a machine's host name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using Telvonex.OptimizerCommon.SystemControl;
using Telvonex.OptimizerCommon.UI.Util;

using CameraAssistantExtension.SystemOverview.SiteController.Data;

namespace CameraAssistantExtension.SystemOverview {
    internal class MachineGroupDivider : UserControl {
        private Panel panelDividerBar;
        private Button buttonExpandCollapse;
        private Label labelMachineType;
        private FlowLayoutPanel flowLayoutPanel1;
        private readonly List<MachineInfoPanel> machineInfoPanels = new List<MachineInfoPanel>();
        private bool isExpanded = true;
        private IContainer components = null;

        public MachineGroupDivider() {
            InitializeComponent();
            labelMachineType.ForeColor = DraraDex.Grey7;
        }

        [Description("Text displayed in the title")]
        [Category("Data")]
        public string GroupTitle {
            get => labelMachineType.Text;
            set => labelMachineType.Text = value;
        }

        public void FilterPanels(string filterBoxText, bool hideUpToDateMachines, bool hideUpdatedScMachines) {
            foreach (MachineInfoPanel machinePanel in machineInfoPanels) {
                if (ShowPanel(filterBoxText, hideUpToDateMachines, hideUpdatedScMachines, machinePanel)) {
                    machinePanel.Visible = true;
                } else {
                    machinePanel.Visible = false;
                }
            }
        }

        public void UpdatePanels() {
            // The foreach casts each child, so flowLayoutPanel1 must hold only MachineInfoPanel
            // controls.
            foreach (MachineInfoPanel machinePanel in flowLayoutPanel1.Controls) {
                machinePanel.UpdateModulesWithoutRefresh();
            }
        }

        public void UpdateSiteControllerInfo(Dictionary<string, RecServerScData> recordingServers, bool isLoggedIn) {
            foreach (MachineInfoPanel machinePanel in flowLayoutPanel1.Controls) {
                machinePanel.AddSiteControllerSymbol(recordingServers, isLoggedIn);
            }
        }

        public void AddMachineInfoPanel(MachineInfoPanel panel) {
            panel.Margin = new Padding(16, 10, 10, 10);
            machineInfoPanels.Add(panel);
        // Adding any panel makes the whole group visible.
        Visible = true;
            flowLayoutPanel1.Controls.Add(panel);
        }

        public MachineInfoPanel FindMachinePanel(Machine machine) {
            // Returns null when no panel in this group has a Name equal to the host name.
            return machineInfoPanels.FirstOrDefault(p => p.Name == machine.HostName);
        }

        public void SetLabelAndBarColor(Color color) {
            // Only the divider bar takes the colour; the label keeps the one set in the
            // constructor.
            panelDividerBar.BackColor = color;
    }
    public void ClearPanels() {
        flowLayoutPanel1.Controls.Clear();
        machineInfoPanels.Clear();
    }

        public void UpdateSiteControllerInfo(MachineInfoPanel currentlySelectedPanel, RecServerScData recordingServerData, bool isLoggedIn) {
            // Only recording servers carry site-controller data; the panel updated is this group's
            // panel for the selected machine's host, found by name.
            if (currentlySelectedPanel.MachineInfoWrapper.IsRecordingServer) {
                MachineInfoPanel machinePanelToUpdate = FindMachinePanel(currentlySelectedPanel.MachineInfoWrapper.MachineData);
                machinePanelToUpdate.AddSiteControllerSymbol(recordingServerData, isLoggedIn);
            }
        }

        /// <summary>
        /// A panel is shown only when all three tests pass: its display name matches the filter,
        /// and each enabled hide option finds something to update, either outdated modules or an
        /// edge host needing an update.
        /// </summary>
        private bool ShowPanel(string filterBoxText, bool hideUpToDateMachines, bool hideUpdatedScMachines, MachineInfoPanel machinePanel) {
            if (FilterOnName(filterBoxText, machinePanel.MachineInfoWrapper.MachineData.DisplayName)) {
                if (!hideUpToDateMachines || machinePanel.HasOutdatedModules) {
                    if (!hideUpdatedScMachines || machinePanel.EdgeHostNeedsUpdate) {
                        return true;
                    }
                }
            }
            return false;
        }

        private void ButtonExpandCollapse_Click(object sender, EventArgs e) {
            try {
                isExpanded = !isExpanded;

                ChangeButtonIcon(isExpanded);
                flowLayoutPanel1.Visible = isExpanded;
            } catch (Exception ex) {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ChangeButtonIcon(bool newState) {
            // RotateFlip changes the image object in place rather than the button, so Refresh is
            // needed to repaint it; expanding turns the image 90 degrees, while collapsing turns
            // it 270 degrees and flips it on the Y axis.
            buttonExpandCollapse.BackgroundImage.RotateFlip(newState
                ? RotateFlipType.Rotate90FlipNone
                : RotateFlipType.Rotate270FlipY);
            Refresh();
        }

        private bool FilterOnName(string filterBoxText, string machineName) {
            // The box still showing its placeholder text means no filter, so every name matches.
            if (filterBoxText == Properties.Resources.FilterText) {
                return true;
            }
            // Case-insensitive substring test: "cam" matches "Camera-01", and an empty filter
            // matches every name.
            return machineName.IndexOf(filterBoxText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineGroupDivider));
            this.panelDividerBar = new System.Windows.Forms.Panel();
            this.buttonExpandCollapse = new System.Windows.Forms.Button();
            this.labelMachineType = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // panelDividerBar
            resources.ApplyResources(this.panelDividerBar, "panelDividerBar");
            this.panelDividerBar.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.panelDividerBar.Name = "panelDividerBar";
            // buttonExpandCollapse
            this.buttonExpandCollapse.BackgroundImage = global::CameraAssistantExtension.Properties.Resources.buttonDropDownArrow;
            resources.ApplyResources(this.buttonExpandCollapse, "buttonExpandCollapse");
            this.buttonExpandCollapse.FlatAppearance.BorderSize = 0;
            this.buttonExpandCollapse.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonExpandCollapse.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonExpandCollapse.Name = "buttonExpandCollapse";
            this.buttonExpandCollapse.UseVisualStyleBackColor = true;
            this.buttonExpandCollapse.Click += new System.EventHandler(this.ButtonExpandCollapse_Click);
            // labelMachineType
            resources.ApplyResources(this.labelMachineType, "labelMachineType");
            this.labelMachineType.Name = "labelMachineType";
            // flowLayoutPanel1
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // MachineGroupDivider
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.labelMachineType);
            this.Controls.Add(this.panelDividerBar);
            this.Controls.Add(this.buttonExpandCollapse);
            this.Name = "MachineGroupDivider";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
