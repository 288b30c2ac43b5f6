using System.Windows.Forms;

using Telvonex.OptimizerCommon.UI.Controls;

namespace CameraAssistantExtension.SystemOverview
{
    /// <summary>
    /// An overview of all the telvonex systems in your surveillance system such as cameras, encoders, IO Modules, etc.
    /// This user control can be opened with Camera Assistant Extension -> System Overview perspective button.
    /// This code creates a SystemOverviewWorkSpaceState that is used to be saved and restored with VideoOS Workspaces,
    /// previously perspectives.
    /// </summary>
    partial class SystemOverviewUserControl
    {
        #region Designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(SystemOverviewUserControl));
            this.panelInfo = new System.Windows.Forms.Panel();
            this.panelGreyBorderDivider = new System.Windows.Forms.Panel();
            this.sidebar = new CameraAssistantExtension.SystemOverview.Sidebar();
            this.panelGreyBar = new System.Windows.Forms.Panel();
            this.pictureBoxLoading = new System.Windows.Forms.PictureBox();
            this.panelNotificationBar = new System.Windows.Forms.Panel();
            this.buttonCloseNotification = new System.Windows.Forms.Button();
            this.pictureBoxInfoNotification = new System.Windows.Forms.PictureBox();
            this.labelNotification = new System.Windows.Forms.Label();
            this.panelMainWindow = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelSystemOverviewInfo = new System.Windows.Forms.Panel();
            this.labelStartInfo = new System.Windows.Forms.Label();
            this.pictureBoxInfo = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.miscGroup = new MachineGroupDivider();
            this.serversGroup = new MachineGroupDivider();
            this.clientMachineGroupGroup = new MachineGroupDivider();
            this.marqueeBar = new Telvonex.OptimizerCommon.UI.Controls.MarqueeBar();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.tlpToggleButtons = new System.Windows.Forms.TableLayoutPanel();
            this.labelShowUpdatedOptimizers = new System.Windows.Forms.Label();
            this.lblShowEdgeHosts = new System.Windows.Forms.Label();
            this.textBoxFilter = new System.Windows.Forms.TextBox();
            this.buttonClearFilter = new System.Windows.Forms.Button();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.upgradeSettingsLinkLabel = new System.Windows.Forms.LinkLabel();
            this.upgradeSettingsPictureBox = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panelTop = new System.Windows.Forms.Panel();
            this.accountControl = new CameraAssistantExtension.SystemOverview.SiteController.UI.AccountControl();
            this.checkBoxShowNeedUpdate = new CameraAssistantExtension.SystemOverview.CheckBoxStyled();
            this.cbEdgeHostsNeedUpdate = new CameraAssistantExtension.SystemOverview.CheckBoxStyled();
            this.panelInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoading)).BeginInit();
            this.panelNotificationBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfoNotification)).BeginInit();
            this.panelMainWindow.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelSystemOverviewInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfo)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tlpToggleButtons.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upgradeSettingsPictureBox)).BeginInit();
            this.panel2.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelInfo
            // 
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.Controls.Add(this.panelGreyBorderDivider);
            this.panelInfo.Controls.Add(this.sidebar);
            this.panelInfo.Name = "panelInfo";
            // 
            // panelGreyBorderDivider
            // 
            resources.ApplyResources(this.panelGreyBorderDivider, "panelGreyBorderDivider");
            this.panelGreyBorderDivider.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelGreyBorderDivider.Name = "panelGreyBorderDivider";
            // 
            // sidebar
            // 
            resources.ApplyResources(this.sidebar, "sidebar");
            this.sidebar.BackColor = System.Drawing.Color.Transparent;
            this.sidebar.Name = "sidebar";
            this.sidebar.SiteControllers = null;
            // 
            // panelGreyBar
            // 
            resources.ApplyResources(this.panelGreyBar, "panelGreyBar");
            this.panelGreyBar.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelGreyBar.Name = "panelGreyBar";
            // 
            // pictureBoxLoading
            // 
            resources.ApplyResources(this.pictureBoxLoading, "pictureBoxLoading");
            this.pictureBoxLoading.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxLoading.Image = global::CameraAssistantExtension.Properties.Resources.Loader;
            this.pictureBoxLoading.Name = "pictureBoxLoading";
            this.pictureBoxLoading.TabStop = false;
            // 
            // panelNotificationBar
            // 
            resources.ApplyResources(this.panelNotificationBar, "panelNotificationBar");
            this.panelNotificationBar.BackColor = System.Drawing.Color.LemonChiffon;
            this.panelNotificationBar.Controls.Add(this.buttonCloseNotification);
            this.panelNotificationBar.Controls.Add(this.pictureBoxInfoNotification);
            this.panelNotificationBar.Controls.Add(this.labelNotification);
            this.panelNotificationBar.Name = "panelNotificationBar";
            // 
            // buttonCloseNotification
            // 
            resources.ApplyResources(this.buttonCloseNotification, "buttonCloseNotification");
            this.buttonCloseNotification.BackgroundImage = global::CameraAssistantExtension.Properties.Resources.Clear_16x16;
            this.buttonCloseNotification.FlatAppearance.BorderSize = 0;
            this.buttonCloseNotification.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonCloseNotification.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonCloseNotification.Name = "buttonCloseNotification";
            this.buttonCloseNotification.UseVisualStyleBackColor = true;
            this.buttonCloseNotification.Click += new System.EventHandler(this.ButtonNotificationClose_Click);
            // 
            // pictureBoxInfoNotification
            // 
            this.pictureBoxInfoNotification.BackgroundImage = global::CameraAssistantExtension.Properties.Resources.Info_16x16;
            resources.ApplyResources(this.pictureBoxInfoNotification, "pictureBoxInfoNotification");
            this.pictureBoxInfoNotification.Name = "pictureBoxInfoNotification";
            this.pictureBoxInfoNotification.TabStop = false;
            // 
            // labelNotification
            // 
            resources.ApplyResources(this.labelNotification, "labelNotification");
            this.labelNotification.Name = "labelNotification";
            // 
            // panelMainWindow
            // 
            resources.ApplyResources(this.panelMainWindow, "panelMainWindow");
            this.panelMainWindow.Controls.Add(this.tableLayoutPanel2);
            this.panelMainWindow.Name = "panelMainWindow";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.panelNotificationBar, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.marqueeBar, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.pictureBoxLoading);
            this.panel1.Controls.Add(this.panelSystemOverviewInfo);
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Name = "panel1";
            // 
            // panelSystemOverviewInfo
            // 
            resources.ApplyResources(this.panelSystemOverviewInfo, "panelSystemOverviewInfo");
            this.panelSystemOverviewInfo.BackColor = System.Drawing.SystemColors.Control;
            this.panelSystemOverviewInfo.Controls.Add(this.labelStartInfo);
            this.panelSystemOverviewInfo.Controls.Add(this.pictureBoxInfo);
            this.panelSystemOverviewInfo.Name = "panelSystemOverviewInfo";
            // 
            // labelStartInfo
            // 
            resources.ApplyResources(this.labelStartInfo, "labelStartInfo");
            this.labelStartInfo.Name = "labelStartInfo";
            // 
            // pictureBoxInfo
            // 
            this.pictureBoxInfo.Image = global::CameraAssistantExtension.Properties.Resources.SystemOverview_32x32;
            resources.ApplyResources(this.pictureBoxInfo, "pictureBoxInfo");
            this.pictureBoxInfo.Name = "pictureBoxInfo";
            this.pictureBoxInfo.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.miscGroup, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.serversGroup, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.clientMachineGroupGroup, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // miscGroup
            // 
            resources.ApplyResources(this.miscGroup, "miscGroup");
            this.miscGroup.GroupTitle = "Misc";
            this.miscGroup.Name = "miscGroup";
            // 
            // serversGroup
            // 
            resources.ApplyResources(this.serversGroup, "serversGroup");
            this.serversGroup.GroupTitle = "Servers";
            this.serversGroup.Name = "serversGroup";
            // 
            // clientMachineGroupGroup
            // 
            resources.ApplyResources(this.clientMachineGroupGroup, "clientMachineGroupGroup");
            this.clientMachineGroupGroup.GroupTitle = "Connected clients";
            this.clientMachineGroupGroup.Name = "clientMachineGroupGroup";
            // 
            // marqueeBar
            // 
            resources.ApplyResources(this.marqueeBar, "marqueeBar");
            this.marqueeBar.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.marqueeBar.Name = "marqueeBar";
            // 
            // buttonRefresh
            // 
            resources.ApplyResources(this.buttonRefresh, "buttonRefresh");
            this.buttonRefresh.BackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.FlatAppearance.BorderSize = 0;
            this.buttonRefresh.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonRefresh.Image = global::CameraAssistantExtension.Properties.Resources.Refresh_24x24;
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.UseVisualStyleBackColor = false;
            this.buttonRefresh.Click += new System.EventHandler(this.ButtonRefresh_Click);
            // 
            // tlpToggleButtons
            // 
            resources.ApplyResources(this.tlpToggleButtons, "tlpToggleButtons");
            this.tlpToggleButtons.Controls.Add(this.checkBoxShowNeedUpdate, 0, 0);
            this.tlpToggleButtons.Controls.Add(this.cbEdgeHostsNeedUpdate, 0, 1);
            this.tlpToggleButtons.Controls.Add(this.labelShowUpdatedOptimizers, 1, 0);
            this.tlpToggleButtons.Controls.Add(this.lblShowEdgeHosts, 1, 1);
            this.tlpToggleButtons.Name = "tlpToggleButtons";
            // 
            // checkBoxShowNeedUpdate
            // 
            resources.ApplyResources(this.checkBoxShowNeedUpdate, "checkBoxShowNeedUpdate");
            this.checkBoxShowNeedUpdate.Checked = false;
            this.checkBoxShowNeedUpdate.Name = "checkBoxShowNeedUpdate";
            this.checkBoxShowNeedUpdate.PercentSize = 65;
            // 
            // labelShowUpdatedOptimizers
            // 
            resources.ApplyResources(this.labelShowUpdatedOptimizers, "labelShowUpdatedOptimizers");
            this.labelShowUpdatedOptimizers.Name = "labelShowUpdatedOptimizers";
            // 
            // cbEdgeHostsNeedUpdate
            // 
            resources.ApplyResources(this.cbEdgeHostsNeedUpdate, "cbEdgeHostsNeedUpdate");
            this.cbEdgeHostsNeedUpdate.Checked = false;
            this.cbEdgeHostsNeedUpdate.Name = "cbEdgeHostsNeedUpdate";
            this.cbEdgeHostsNeedUpdate.PercentSize = 60;
            // 
            // lblShowEdgeHosts
            // 
            resources.ApplyResources(this.lblShowEdgeHosts, "lblShowEdgeHosts");
            this.lblShowEdgeHosts.Name = "lblShowEdgeHosts";
            // 
            // textBoxFilter
            // 
            resources.ApplyResources(this.textBoxFilter, "textBoxFilter");
            this.textBoxFilter.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.textBoxFilter.Name = "textBoxFilter";
            // 
            // buttonClearFilter
            // 
            this.buttonClearFilter.BackColor = System.Drawing.Color.White;
            this.buttonClearFilter.FlatAppearance.BorderSize = 0;
            this.buttonClearFilter.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonClearFilter.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.buttonClearFilter, "buttonClearFilter");
            this.buttonClearFilter.ForeColor = System.Drawing.Color.Transparent;
            this.buttonClearFilter.Image = global::CameraAssistantExtension.Properties.Resources.buttonClearFilter;
            this.buttonClearFilter.Name = "buttonClearFilter";
            this.buttonClearFilter.UseVisualStyleBackColor = false;
            this.buttonClearFilter.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ButtonClearFilter_Click);
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.upgradeSettingsLinkLabel, 5, 0);
            this.tableLayoutPanel3.Controls.Add(this.upgradeSettingsPictureBox, 4, 0);
            this.tableLayoutPanel3.Controls.Add(this.tlpToggleButtons, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.buttonRefresh, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // upgradeSettingsLinkLabel
            // 
            this.upgradeSettingsLinkLabel.ActiveLinkColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.upgradeSettingsLinkLabel, "upgradeSettingsLinkLabel");
            this.upgradeSettingsLinkLabel.Name = "upgradeSettingsLinkLabel";
            this.upgradeSettingsLinkLabel.TabStop = true;
            this.upgradeSettingsLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UpgradeSettingsLinkLabel_LinkClicked);
            // 
            // upgradeSettingsPictureBox
            // 
            resources.ApplyResources(this.upgradeSettingsPictureBox, "upgradeSettingsPictureBox");
            this.upgradeSettingsPictureBox.Image = global::CameraAssistantExtension.Properties.Resources.Settings_16x16;
            this.upgradeSettingsPictureBox.Name = "upgradeSettingsPictureBox";
            this.upgradeSettingsPictureBox.TabStop = false;
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.buttonClearFilter);
            this.panel2.Controls.Add(this.textBoxFilter);
            this.panel2.Name = "panel2";
            // 
            // panelTop
            // 
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.BackColor = System.Drawing.Color.White;
            this.panelTop.Controls.Add(this.tableLayoutPanel3);
            this.panelTop.Controls.Add(this.accountControl);
            this.panelTop.Name = "panelTop";
            // 
            // accountControl
            // 
            resources.ApplyResources(this.accountControl, "accountControl");
            this.accountControl.Name = "accountControl";
            // 
            // SystemOverviewUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelGreyBar);
            this.Controls.Add(this.panelMainWindow);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelInfo);
            this.Name = "SystemOverviewUserControl";
            this.panelInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoading)).EndInit();
            this.panelNotificationBar.ResumeLayout(false);
            this.panelNotificationBar.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfoNotification)).EndInit();
            this.panelMainWindow.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelSystemOverviewInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxInfo)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tlpToggleButtons.ResumeLayout(false);
            this.tlpToggleButtons.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upgradeSettingsPictureBox)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panelTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion


        private System.ComponentModel.IContainer components = null;

        private Panel panelInfo;
        private Panel panelGreyBar;
        private Panel panelGreyBorderDivider;
        private Panel panelNotificationBar;
        private PictureBox pictureBoxLoading;
        private Sidebar sidebar;
        private Panel panelMainWindow;
        private Label labelNotification;
        private PictureBox pictureBoxInfoNotification;
        private Button buttonCloseNotification;
        private TableLayoutPanel tableLayoutPanel1;
        private MachineGroupDivider serversGroup;
        private MachineGroupDivider clientMachineGroupGroup;
        private MachineGroupDivider miscGroup;
        private Panel panel1;
        private PictureBox pictureBoxInfo;
        private Panel panelSystemOverviewInfo;
        private Label labelStartInfo;
        private TableLayoutPanel tableLayoutPanel2;
        private MarqueeBar marqueeBar;
        private ToolTip toolTip1;
        private Button buttonRefresh;
        private TableLayoutPanel tlpToggleButtons;
        private Label labelShowUpdatedOptimizers;
        private CheckBoxStyled checkBoxShowNeedUpdate;
        private Label lblShowEdgeHosts;
        private CheckBoxStyled cbEdgeHostsNeedUpdate;
        private TextBox textBoxFilter;
        private Button buttonClearFilter;
        private SiteController.UI.AccountControl accountControl;
        private TableLayoutPanel tableLayoutPanel3;
        private LinkLabel upgradeSettingsLinkLabel;
        private PictureBox upgradeSettingsPictureBox;
        private Panel panelTop;
        private Panel panel2;
    }
}
