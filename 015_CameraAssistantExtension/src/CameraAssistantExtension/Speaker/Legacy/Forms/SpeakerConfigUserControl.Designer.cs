namespace CameraAssistantExtension.Speaker.Legacy.Forms
{
    internal partial class SpeakerConfigUserControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpeakerConfigUserControl));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.speakerTreeView = new Legacy.SpeakerTreeView.SpeakerTreeView();
            this.loaderAudioGroup = new System.Windows.Forms.PictureBox();
            this.EmptyLabel = new System.Windows.Forms.Label();
            this.errorUserControl1 = new ErrorUserControl();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.notificationBarContainer1 = new Telvonex.OptimizerCommon.UI.Elements.NotificationBarContainer();
            this.TopLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.SettingsButton = new System.Windows.Forms.ToolStripButton();
            this.ManageGlobalList = new System.Windows.Forms.ToolStripButton();
            this.RefreshButton = new System.Windows.Forms.ToolStripButton();
            this.IntroButton = new System.Windows.Forms.ToolStripButton();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.ModeLabel = new System.Windows.Forms.Label();
            this.ModeChangeLinkLabel = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loaderAudioGroup)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.TopLayoutPanel.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Window;
            this.splitContainer1.Panel1.Controls.Add(this.speakerTreeView);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Menu;
            this.splitContainer1.Panel2.Controls.Add(this.loaderAudioGroup);
            this.splitContainer1.Panel2.Controls.Add(this.EmptyLabel);
            this.splitContainer1.Panel2.Controls.Add(this.errorUserControl1);
            // 
            // speakerTreeView
            // 
            this.speakerTreeView.AudioGroupController = null;
            this.speakerTreeView.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.speakerTreeView, "speakerTreeView");
            this.speakerTreeView.Name = "speakerTreeView";
            this.speakerTreeView.SelectedNode = null;
            this.speakerTreeView.OnContextMenuRequested += new System.Windows.Forms.MouseEventHandler(this.SpeakerTreeView_OnContextMenuRequested);
            this.speakerTreeView.OnNodeSelected += new System.Windows.Forms.TreeViewEventHandler(this.SpeakerTreeView_AfterSelect);
            // 
            // loaderAudioGroup
            // 
            resources.ApplyResources(this.loaderAudioGroup, "loaderAudioGroup");
            this.loaderAudioGroup.Name = "loaderAudioGroup";
            this.loaderAudioGroup.TabStop = false;
            // 
            // EmptyLabel
            // 
            resources.ApplyResources(this.EmptyLabel, "EmptyLabel");
            this.EmptyLabel.Name = "EmptyLabel";
            // 
            // errorUserControl1
            // 
            this.errorUserControl1.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.errorUserControl1, "errorUserControl1");
            this.errorUserControl1.Name = "errorUserControl1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.notificationBarContainer1, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.TopLayoutPanel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 1, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // notificationBarContainer1
            // 
            resources.ApplyResources(this.notificationBarContainer1, "notificationBarContainer1");
            this.notificationBarContainer1.Name = "notificationBarContainer1";
            // 
            // TopLayoutPanel
            // 
            resources.ApplyResources(this.TopLayoutPanel, "TopLayoutPanel");
            this.TopLayoutPanel.Controls.Add(this.toolStrip, 0, 0);
            this.TopLayoutPanel.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.TopLayoutPanel.Name = "TopLayoutPanel";
            // 
            // toolStrip
            // 
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SettingsButton,
            this.ManageGlobalList,
            this.RefreshButton,
            this.IntroButton});
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // SettingsButton
            // 
            this.SettingsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.SettingsButton.Image = global::CameraAssistantExtension.Properties.Resources.Settings_16x16;
            resources.ApplyResources(this.SettingsButton, "SettingsButton");
            this.SettingsButton.MergeIndex = 2;
            this.SettingsButton.Name = "SettingsButton";
            this.SettingsButton.Click += new System.EventHandler(this.SettingsButton_Click);
            // 
            // ManageGlobalList
            // 
            this.ManageGlobalList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.ManageGlobalList, "ManageGlobalList");
            this.ManageGlobalList.Name = "ManageGlobalList";
            this.ManageGlobalList.Click += new System.EventHandler(this.ManageGlobalList_Click);
            // 
            // RefreshButton
            // 
            this.RefreshButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.RefreshButton.Image = global::CameraAssistantExtension.Properties.Resources.Refresh_24x24;
            resources.ApplyResources(this.RefreshButton, "RefreshButton");
            this.RefreshButton.Name = "RefreshButton";
            // 
            // IntroButton
            // 
            this.IntroButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.IntroButton.Image = global::CameraAssistantExtension.Properties.Resources.Info_16x16;
            resources.ApplyResources(this.IntroButton, "IntroButton");
            this.IntroButton.Name = "IntroButton";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.ModeLabel, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.ModeChangeLinkLabel, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // ModeLabel
            // 
            resources.ApplyResources(this.ModeLabel, "ModeLabel");
            this.ModeLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.ModeLabel.Name = "ModeLabel";
            // 
            // ModeChangeLinkLabel
            // 
            resources.ApplyResources(this.ModeChangeLinkLabel, "ModeChangeLinkLabel");
            this.ModeChangeLinkLabel.AutoEllipsis = true;
            this.ModeChangeLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.ModeChangeLinkLabel.LinkColor = System.Drawing.Color.DodgerBlue;
            this.ModeChangeLinkLabel.Name = "ModeChangeLinkLabel";
            this.ModeChangeLinkLabel.TabStop = true;
            // 
            // SpeakerConfigUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SpeakerConfigUserControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.loaderAudioGroup)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.TopLayoutPanel.ResumeLayout(false);
            this.TopLayoutPanel.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ToolTip toolTip1;
        private Telvonex.OptimizerCommon.UI.Elements.NotificationBarContainer notificationBarContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private Legacy.SpeakerTreeView.SpeakerTreeView speakerTreeView;
        private System.Windows.Forms.PictureBox loaderAudioGroup;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton SettingsButton;
        private System.Windows.Forms.Label EmptyLabel;
        private System.Windows.Forms.ToolStripButton ManageGlobalList;
        private ErrorUserControl errorUserControl1;
        private System.Windows.Forms.ToolStripButton RefreshButton;
        private System.Windows.Forms.ToolStripButton IntroButton;
        private System.Windows.Forms.TableLayoutPanel TopLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label ModeLabel;
        private System.Windows.Forms.LinkLabel ModeChangeLinkLabel;
    }
}
