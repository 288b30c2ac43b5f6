namespace CameraAssistantExtension.Speaker.Admin.Forms
{
    partial class SelectedAudioGroup
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedAudioGroup));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.addCameraButton = new System.Windows.Forms.Button();
            this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
            this.removeCameraButton = new System.Windows.Forms.Button();
            this.cameraListBoxControl = new CameraAssistantExtension.Speaker.Admin.CameraList.CameraListBoxControl();
            this.mediaTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mediaListElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.mediaListUserControl1 = new CameraAssistantExtension.Speaker.Admin.MediaList.MediaListUserControl();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.RefreshButton = new System.Windows.Forms.Button();
            this.directoryButton = new System.Windows.Forms.Button();
            this.MediaLoader = new System.Windows.Forms.PictureBox();
            this.directoryTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.AudioGroupOptions = new System.Windows.Forms.Button();
            this.CreateZoneButton = new System.Windows.Forms.Button();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.mainLayout = new System.Windows.Forms.TableLayoutPanel();
            this.ToolbarTablePanel = new System.Windows.Forms.TableLayoutPanel();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.selectedAudioGroupBarControl1 = new CameraAssistantExtension.Speaker.Admin.Forms.SelectedAudioGroupBarControl();
            this.FolderVolumeCheckbox = new System.Windows.Forms.CheckBox();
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
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(348, 25);
            this.label1.TabIndex = 13;
            this.label1.Text = "Associated camera(s)";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(50, 0);
            this.label2.Margin = new System.Windows.Forms.Padding(0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(500, 25);
            this.label2.TabIndex = 14;
            this.label2.Text = "Audio clips";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.mediaTableLayoutPanel);
            this.splitContainer1.Panel2.Controls.Add(this.MediaLoader);
            this.splitContainer1.Size = new System.Drawing.Size(956, 736);
            this.splitContainer1.SplitterDistance = 400;
            this.splitContainer1.TabIndex = 31;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.cameraListBoxControl, 1, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(400, 736);
            this.tableLayoutPanel2.TabIndex = 20;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.addCameraButton, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.removeCameraButton, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(1, 1);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(398, 25);
            this.tableLayoutPanel1.TabIndex = 14;
            // 
            // addCameraButton
            // 
            this.addCameraButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.addCameraButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.addCameraButton.FlatAppearance.BorderSize = 0;
            this.addCameraButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.addCameraButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.addCameraButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.addCameraButton.ImageIndex = 2;
            this.addCameraButton.ImageList = this.buttonImageList;
            this.addCameraButton.Location = new System.Drawing.Point(373, 0);
            this.addCameraButton.Margin = new System.Windows.Forms.Padding(0);
            this.addCameraButton.Name = "addCameraButton";
            this.addCameraButton.Size = new System.Drawing.Size(25, 25);
            this.addCameraButton.TabIndex = 17;
            this.directoryTooltip.SetToolTip(this.addCameraButton, "Add");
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
            this.buttonImageList.Images.SetKeyName(7, "AddZone_24x24.png");
            // 
            // removeCameraButton
            // 
            this.removeCameraButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.removeCameraButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.removeCameraButton.Enabled = false;
            this.removeCameraButton.FlatAppearance.BorderSize = 0;
            this.removeCameraButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.removeCameraButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.removeCameraButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.removeCameraButton.ImageIndex = 3;
            this.removeCameraButton.ImageList = this.buttonImageList;
            this.removeCameraButton.Location = new System.Drawing.Point(348, 0);
            this.removeCameraButton.Margin = new System.Windows.Forms.Padding(0);
            this.removeCameraButton.Name = "removeCameraButton";
            this.removeCameraButton.Size = new System.Drawing.Size(25, 25);
            this.removeCameraButton.TabIndex = 19;
            this.directoryTooltip.SetToolTip(this.removeCameraButton, "Remove");
            this.removeCameraButton.UseVisualStyleBackColor = true;
            this.removeCameraButton.Click += new System.EventHandler(this.RemoveCameraButton_Click);
            this.removeCameraButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.removeCameraButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // cameraListBoxControl
            // 
            this.cameraListBoxControl.AutoScroll = true;
            this.cameraListBoxControl.AutoSize = true;
            this.cameraListBoxControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.cameraListBoxControl.BackColor = System.Drawing.SystemColors.Window;
            this.cameraListBoxControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cameraListBoxControl.Location = new System.Drawing.Point(1, 27);
            this.cameraListBoxControl.Margin = new System.Windows.Forms.Padding(0);
            this.cameraListBoxControl.Name = "cameraListBoxControl";
            this.cameraListBoxControl.Size = new System.Drawing.Size(398, 708);
            this.cameraListBoxControl.TabIndex = 19;
            // 
            // mediaTableLayoutPanel
            // 
            this.mediaTableLayoutPanel.AutoSize = true;
            this.mediaTableLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.mediaTableLayoutPanel.ColumnCount = 1;
            this.mediaTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mediaTableLayoutPanel.Controls.Add(this.mediaListElementHost, 0, 1);
            this.mediaTableLayoutPanel.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.mediaTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mediaTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mediaTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.mediaTableLayoutPanel.Name = "mediaTableLayoutPanel";
            this.mediaTableLayoutPanel.RowCount = 2;
            this.mediaTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.mediaTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mediaTableLayoutPanel.Size = new System.Drawing.Size(552, 736);
            this.mediaTableLayoutPanel.TabIndex = 23;
            // 
            // mediaListElementHost
            // 
            this.mediaListElementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mediaListElementHost.Location = new System.Drawing.Point(1, 27);
            this.mediaListElementHost.Margin = new System.Windows.Forms.Padding(0);
            this.mediaListElementHost.Name = "mediaListElementHost";
            this.mediaListElementHost.Size = new System.Drawing.Size(550, 708);
            this.mediaListElementHost.TabIndex = 16;
            this.mediaListElementHost.Text = "elementHost2";
            this.mediaListElementHost.Child = this.mediaListUserControl1;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.RefreshButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.directoryButton, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.label2, 2, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(1, 1);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(550, 25);
            this.tableLayoutPanel3.TabIndex = 15;
            // 
            // RefreshButton
            // 
            this.RefreshButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.RefreshButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RefreshButton.FlatAppearance.BorderSize = 0;
            this.RefreshButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.RefreshButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.RefreshButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.RefreshButton.ImageKey = "Refresh_24x24.png";
            this.RefreshButton.ImageList = this.buttonImageList;
            this.RefreshButton.Location = new System.Drawing.Point(0, 0);
            this.RefreshButton.Margin = new System.Windows.Forms.Padding(0);
            this.RefreshButton.Name = "RefreshButton";
            this.RefreshButton.Size = new System.Drawing.Size(25, 25);
            this.RefreshButton.TabIndex = 17;
            this.directoryTooltip.SetToolTip(this.RefreshButton, "Refresh media list");
            this.RefreshButton.UseVisualStyleBackColor = true;
            this.RefreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
            this.RefreshButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.RefreshButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // directoryButton
            // 
            this.directoryButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.directoryButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.directoryButton.FlatAppearance.BorderSize = 0;
            this.directoryButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.directoryButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.directoryButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.directoryButton.ImageIndex = 4;
            this.directoryButton.ImageList = this.buttonImageList;
            this.directoryButton.Location = new System.Drawing.Point(25, 0);
            this.directoryButton.Margin = new System.Windows.Forms.Padding(0);
            this.directoryButton.Name = "directoryButton";
            this.directoryButton.Size = new System.Drawing.Size(25, 25);
            this.directoryButton.TabIndex = 16;
            this.directoryTooltip.SetToolTip(this.directoryButton, "Open file directory for audio clips.");
            this.directoryButton.UseVisualStyleBackColor = true;
            this.directoryButton.Click += new System.EventHandler(this.DirectoryButton_Click);
            this.directoryButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.directoryButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // MediaLoader
            // 
            this.MediaLoader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.MediaLoader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MediaLoader.Image = global::CameraAssistantExtension.Properties.Resources.Loader;
            this.MediaLoader.Location = new System.Drawing.Point(0, 0);
            this.MediaLoader.Margin = new System.Windows.Forms.Padding(0);
            this.MediaLoader.Name = "MediaLoader";
            this.MediaLoader.Size = new System.Drawing.Size(552, 736);
            this.MediaLoader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.MediaLoader.TabIndex = 17;
            this.MediaLoader.TabStop = false;
            this.MediaLoader.Visible = false;
            // 
            // AudioGroupOptions
            // 
            this.AudioGroupOptions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.AudioGroupOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AudioGroupOptions.FlatAppearance.BorderSize = 0;
            this.AudioGroupOptions.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.AudioGroupOptions.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.AudioGroupOptions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AudioGroupOptions.ImageIndex = 5;
            this.AudioGroupOptions.ImageList = this.buttonImageList;
            this.AudioGroupOptions.Location = new System.Drawing.Point(25, 0);
            this.AudioGroupOptions.Margin = new System.Windows.Forms.Padding(0);
            this.AudioGroupOptions.Name = "AudioGroupOptions";
            this.AudioGroupOptions.Size = new System.Drawing.Size(25, 25);
            this.AudioGroupOptions.TabIndex = 1;
            this.directoryTooltip.SetToolTip(this.AudioGroupOptions, "Settings for this speaker or group.");
            this.AudioGroupOptions.UseVisualStyleBackColor = true;
            this.AudioGroupOptions.Click += new System.EventHandler(this.AudioGroupOptions_Click);
            this.AudioGroupOptions.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.AudioGroupOptions.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // CreateZoneButton
            // 
            this.CreateZoneButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CreateZoneButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CreateZoneButton.FlatAppearance.BorderSize = 0;
            this.CreateZoneButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.CreateZoneButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.CreateZoneButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CreateZoneButton.ImageIndex = 7;
            this.CreateZoneButton.ImageList = this.buttonImageList;
            this.CreateZoneButton.Location = new System.Drawing.Point(0, 0);
            this.CreateZoneButton.Margin = new System.Windows.Forms.Padding(0);
            this.CreateZoneButton.Name = "CreateZoneButton";
            this.CreateZoneButton.Size = new System.Drawing.Size(25, 25);
            this.CreateZoneButton.TabIndex = 3;
            this.directoryTooltip.SetToolTip(this.CreateZoneButton, "Create a zone");
            this.CreateZoneButton.UseVisualStyleBackColor = true;
            this.CreateZoneButton.Visible = false;
            this.CreateZoneButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.CreateZoneButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // mainLayout
            // 
            this.mainLayout.BackColor = System.Drawing.SystemColors.Control;
            this.mainLayout.ColumnCount = 1;
            this.mainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainLayout.Controls.Add(this.ToolbarTablePanel, 0, 0);
            this.mainLayout.Controls.Add(this.splitContainer1, 1, 1);
            this.mainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainLayout.Location = new System.Drawing.Point(0, 0);
            this.mainLayout.Margin = new System.Windows.Forms.Padding(0);
            this.mainLayout.Name = "mainLayout";
            this.mainLayout.RowCount = 2;
            this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainLayout.Size = new System.Drawing.Size(956, 761);
            this.mainLayout.TabIndex = 1;
            // 
            // ToolbarTablePanel
            // 
            this.ToolbarTablePanel.AutoSize = true;
            this.ToolbarTablePanel.BackColor = System.Drawing.SystemColors.Window;
            this.ToolbarTablePanel.ColumnCount = 4;
            this.ToolbarTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.ToolbarTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.ToolbarTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.ToolbarTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.ToolbarTablePanel.Controls.Add(this.CreateZoneButton, 0, 0);
            this.ToolbarTablePanel.Controls.Add(this.AudioGroupOptions, 1, 0);
            this.ToolbarTablePanel.Controls.Add(this.elementHost1, 2, 0);
            this.ToolbarTablePanel.Controls.Add(this.FolderVolumeCheckbox, 3, 0);
            this.ToolbarTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ToolbarTablePanel.Location = new System.Drawing.Point(0, 0);
            this.ToolbarTablePanel.Margin = new System.Windows.Forms.Padding(0);
            this.ToolbarTablePanel.Name = "ToolbarTablePanel";
            this.ToolbarTablePanel.RowCount = 1;
            this.ToolbarTablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.ToolbarTablePanel.Size = new System.Drawing.Size(956, 25);
            this.ToolbarTablePanel.TabIndex = 32;
            // 
            // elementHost1
            // 
            this.elementHost1.AutoSize = true;
            this.elementHost1.BackColor = System.Drawing.SystemColors.Window;
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(50, 0);
            this.elementHost1.Margin = new System.Windows.Forms.Padding(0);
            this.elementHost1.MinimumSize = new System.Drawing.Size(0, 45);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(778, 45);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.selectedAudioGroupBarControl1;
            // 
            // FolderVolumeCheckbox
            // 
            this.FolderVolumeCheckbox.AutoSize = true;
            this.FolderVolumeCheckbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FolderVolumeCheckbox.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FolderVolumeCheckbox.Location = new System.Drawing.Point(828, 0);
            this.FolderVolumeCheckbox.Margin = new System.Windows.Forms.Padding(0);
            this.FolderVolumeCheckbox.Name = "FolderVolumeCheckbox";
            this.FolderVolumeCheckbox.Size = new System.Drawing.Size(128, 25);
            this.FolderVolumeCheckbox.TabIndex = 2;
            this.FolderVolumeCheckbox.Text = "Group-wide volume";
            this.FolderVolumeCheckbox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.FolderVolumeCheckbox.UseVisualStyleBackColor = true;
            this.FolderVolumeCheckbox.CheckedChanged += new System.EventHandler(this.FolderVolumeCheckbox_CheckedChanged);
            // 
            // noticeLabel
            // 
            this.noticeLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.noticeLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.noticeLabel.Location = new System.Drawing.Point(0, 0);
            this.noticeLabel.Margin = new System.Windows.Forms.Padding(16);
            this.noticeLabel.Name = "noticeLabel";
            this.noticeLabel.Size = new System.Drawing.Size(956, 761);
            this.noticeLabel.TabIndex = 23;
            this.noticeLabel.Text = "Notice label";
            this.noticeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SelectedAudioGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.mainLayout);
            this.Controls.Add(this.noticeLabel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SelectedAudioGroup";
            this.Size = new System.Drawing.Size(956, 761);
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
            this.ToolbarTablePanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private CameraAssistantExtension.Speaker.Common.Config.AudioGroup activeAudioGroup = null;
        private Common.Config.AudioConfigurationService audioConfigService = new Common.Config.AudioConfigurationService();
        private Common.Config.AudioConfiguration audioConfiguration;
        private Common.AudioGroupController audioGroupController;
        private System.Windows.Forms.Button addCameraButton;
        private System.Windows.Forms.Button removeCameraButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button directoryButton;
        private System.Windows.Forms.ToolTip directoryTooltip;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private SelectedAudioGroupBarControl selectedAudioGroupBarControl1;
        private System.Windows.Forms.ImageList buttonImageList;
        private CameraList.CameraListBoxControl cameraListBoxControl;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel mediaTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel mainLayout;
        private System.Windows.Forms.Label noticeLabel;
        private System.Windows.Forms.Integration.ElementHost mediaListElementHost;
        private MediaList.MediaListUserControl mediaListUserControl1;
        private System.Windows.Forms.TableLayoutPanel ToolbarTablePanel;
        private System.Windows.Forms.Button AudioGroupOptions;
        private System.Windows.Forms.Button RefreshButton;
        public System.Windows.Forms.Button CreateZoneButton;
        private System.Windows.Forms.PictureBox MediaLoader;
        private System.Windows.Forms.CheckBox FolderVolumeCheckbox;
    }
}
