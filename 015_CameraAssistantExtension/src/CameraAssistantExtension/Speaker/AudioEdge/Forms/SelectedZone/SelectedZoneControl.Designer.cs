namespace CameraAssistantExtension.Speaker.AudioEdge.Forms.SelectedZone
{
    partial class SelectedZoneControl
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedZoneControl));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.addCameraButton = new System.Windows.Forms.Button();
            this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
            this.removeCameraButton = new System.Windows.Forms.Button();
            this.cameraListBoxControl = new CameraAssistantExtension.Speaker.AudioEdge.Forms.CameraList.CameraListBoxControl();
            this.mediaTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mediaListElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.mediaListUserControl1 = new CameraAssistantExtension.Speaker.Common.MediaList.MediaListUserControl();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.RefreshButton = new System.Windows.Forms.Button();
            this.directoryButton = new System.Windows.Forms.Button();
            this.MediaLoader = new System.Windows.Forms.PictureBox();
            this.directoryTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.mainLayout = new System.Windows.Forms.TableLayoutPanel();
            this.ToolbarTablePanel = new System.Windows.Forms.TableLayoutPanel();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.selectedZoneBarControl1 = new SelectedZoneBarControl();
            this.noticeLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.mediaTableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MediaLoader)).BeginInit();
            this.mainLayout.SuspendLayout();
            this.ToolbarTablePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.Menu;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel2);
            this.splitContainer1.Panel2.Controls.Add(this.mediaTableLayoutPanel);
            this.splitContainer1.Panel2.Controls.Add(this.MediaLoader);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.cameraListBoxControl, 1, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.addCameraButton, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.removeCameraButton, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // addCameraButton
            // 
            this.addCameraButton.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.addCameraButton, "addCameraButton");
            this.addCameraButton.FlatAppearance.BorderSize = 0;
            this.addCameraButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.addCameraButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.addCameraButton.ImageList = this.buttonImageList;
            this.addCameraButton.Name = "addCameraButton";
            this.directoryTooltip.SetToolTip(this.addCameraButton, resources.GetString("addCameraButton.ToolTip"));
            this.addCameraButton.UseVisualStyleBackColor = true;
            this.addCameraButton.Click += new System.EventHandler(this.AddCameraButton_Click);
            this.addCameraButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.addCameraButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // buttonImageList
            // 
            this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
            this.buttonImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.buttonImageList.Images.SetKeyName(0, "Upload_24x24.png");
            this.buttonImageList.Images.SetKeyName(1, "RemoveFromServer_24x24.png");
            this.buttonImageList.Images.SetKeyName(2, "AddCircle_24x24.png");
            this.buttonImageList.Images.SetKeyName(3, "RemoveCircle_24x24.png");
            this.buttonImageList.Images.SetKeyName(4, "MediaLibrary_24x24.png");
            this.buttonImageList.Images.SetKeyName(5, "Settings_24x24.png");
            this.buttonImageList.Images.SetKeyName(6, "Refresh_24x24.png");
            // 
            // removeCameraButton
            // 
            this.removeCameraButton.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.removeCameraButton, "removeCameraButton");
            this.removeCameraButton.FlatAppearance.BorderSize = 0;
            this.removeCameraButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.removeCameraButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.removeCameraButton.ImageList = this.buttonImageList;
            this.removeCameraButton.Name = "removeCameraButton";
            this.directoryTooltip.SetToolTip(this.removeCameraButton, resources.GetString("removeCameraButton.ToolTip"));
            this.removeCameraButton.UseVisualStyleBackColor = true;
            this.removeCameraButton.Click += new System.EventHandler(this.RemoveCameraButton_Click);
            this.removeCameraButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.removeCameraButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // cameraListBoxControl
            // 
            resources.ApplyResources(this.cameraListBoxControl, "cameraListBoxControl");
            this.cameraListBoxControl.BackColor = System.Drawing.SystemColors.Window;
            this.cameraListBoxControl.Name = "cameraListBoxControl";
            // 
            // mediaTableLayoutPanel
            // 
            resources.ApplyResources(this.mediaTableLayoutPanel, "mediaTableLayoutPanel");
            this.mediaTableLayoutPanel.Controls.Add(this.mediaListElementHost, 0, 1);
            this.mediaTableLayoutPanel.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.mediaTableLayoutPanel.Name = "mediaTableLayoutPanel";
            // 
            // mediaListElementHost
            // 
            resources.ApplyResources(this.mediaListElementHost, "mediaListElementHost");
            this.mediaListElementHost.Name = "mediaListElementHost";
            this.mediaListElementHost.Child = this.mediaListUserControl1;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.RefreshButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.directoryButton, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // RefreshButton
            // 
            this.RefreshButton.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.RefreshButton, "RefreshButton");
            this.RefreshButton.FlatAppearance.BorderSize = 0;
            this.RefreshButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.RefreshButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.RefreshButton.ImageList = this.buttonImageList;
            this.RefreshButton.Name = "RefreshButton";
            this.directoryTooltip.SetToolTip(this.RefreshButton, resources.GetString("RefreshButton.ToolTip"));
            this.RefreshButton.UseVisualStyleBackColor = true;
            this.RefreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
            this.RefreshButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.RefreshButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // directoryButton
            // 
            this.directoryButton.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.directoryButton, "directoryButton");
            this.directoryButton.FlatAppearance.BorderSize = 0;
            this.directoryButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.directoryButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.directoryButton.ImageList = this.buttonImageList;
            this.directoryButton.Name = "directoryButton";
            this.directoryTooltip.SetToolTip(this.directoryButton, resources.GetString("directoryButton.ToolTip"));
            this.directoryButton.UseVisualStyleBackColor = true;
            this.directoryButton.Click += new System.EventHandler(this.DirectoryButton_Click);
            this.directoryButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.directoryButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // MediaLoader
            // 
            resources.ApplyResources(this.MediaLoader, "MediaLoader");
            this.MediaLoader.Image = global::CameraAssistantExtension.Properties.Resources.Loader;
            this.MediaLoader.Name = "MediaLoader";
            this.MediaLoader.TabStop = false;
            // 
            // mainLayout
            // 
            this.mainLayout.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.mainLayout, "mainLayout");
            this.mainLayout.Controls.Add(this.ToolbarTablePanel, 0, 0);
            this.mainLayout.Controls.Add(this.splitContainer1, 1, 1);
            this.mainLayout.Name = "mainLayout";
            // 
            // ToolbarTablePanel
            // 
            resources.ApplyResources(this.ToolbarTablePanel, "ToolbarTablePanel");
            this.ToolbarTablePanel.BackColor = System.Drawing.SystemColors.Window;
            this.ToolbarTablePanel.Controls.Add(this.elementHost1, 0, 0);
            this.ToolbarTablePanel.Name = "ToolbarTablePanel";
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.selectedZoneBarControl1;
            // 
            // noticeLabel
            // 
            resources.ApplyResources(this.noticeLabel, "noticeLabel");
            this.noticeLabel.Name = "noticeLabel";
            // 
            // SelectedZoneControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.mainLayout);
            this.Controls.Add(this.noticeLabel);
            this.Name = "SelectedZoneControl";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.mediaTableLayoutPanel.ResumeLayout(false);
            this.mediaTableLayoutPanel.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MediaLoader)).EndInit();
            this.mainLayout.ResumeLayout(false);
            this.mainLayout.PerformLayout();
            this.ToolbarTablePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button addCameraButton;
        private System.Windows.Forms.Button removeCameraButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button directoryButton;
        private System.Windows.Forms.ToolTip directoryTooltip;
        private System.Windows.Forms.ImageList buttonImageList;
        private CameraAssistantExtension.Speaker.AudioEdge.Forms.CameraList.CameraListBoxControl cameraListBoxControl;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel mediaTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel mainLayout;
        private System.Windows.Forms.Label noticeLabel;
        private System.Windows.Forms.Integration.ElementHost mediaListElementHost;
        private CameraAssistantExtension.Speaker.Common.MediaList.MediaListUserControl mediaListUserControl1;
        private System.Windows.Forms.TableLayoutPanel ToolbarTablePanel;
        private System.Windows.Forms.Button RefreshButton;
        private System.Windows.Forms.PictureBox MediaLoader;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private SelectedZoneBarControl selectedZoneBarControl1;
    }
}
