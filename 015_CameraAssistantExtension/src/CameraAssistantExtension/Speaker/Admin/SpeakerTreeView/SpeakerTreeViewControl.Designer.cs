namespace CameraAssistantExtension.Speaker.Admin.SpeakerTreeView
{
    partial class SpeakerTreeViewControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpeakerTreeViewControl));
            this.speakersTreeView = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.OuterTablePanel = new System.Windows.Forms.TableLayoutPanel();
            this.SearchTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SearchLabel = new System.Windows.Forms.Label();
            this.ClearSearchButton = new System.Windows.Forms.Button();
            this.SearchListView = new System.Windows.Forms.ListView();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.loadingUserControl1 = new CameraAssistantExtension.Speaker.Admin.SpeakerTreeView.LoadingUserControl();
            this.OuterTablePanel.SuspendLayout();
            this.SearchTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // speakersTreeView
            // 
            this.speakersTreeView.BackColor = System.Drawing.SystemColors.Window;
            this.speakersTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.speakersTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.speakersTreeView.HideSelection = false;
            this.speakersTreeView.ImageIndex = 0;
            this.speakersTreeView.ImageList = this.imageList1;
            this.speakersTreeView.Location = new System.Drawing.Point(3, 51);
            this.speakersTreeView.Name = "speakersTreeView";
            this.speakersTreeView.SelectedImageIndex = 0;
            this.speakersTreeView.ShowNodeToolTips = true;
            this.speakersTreeView.Size = new System.Drawing.Size(485, 14);
            this.speakersTreeView.TabIndex = 0;
            this.speakersTreeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.SpeakerTreeView_AfterCollapse);
            this.speakersTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.SpeakerTreeView_AfterExpand);
            this.speakersTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SpeakerTreeView_AfterSelect);
            this.speakersTreeView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SpeakerTreeView_MouseUp);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Folder_16x16.png");
            this.imageList1.Images.SetKeyName(1, "Folder_16x16.png");
            this.imageList1.Images.SetKeyName(2, "Speaker_16x16.png");
            this.imageList1.Images.SetKeyName(3, "SpeakerGroup_16x16.png");
            this.imageList1.Images.SetKeyName(4, "Speaker_Disconnected16x16.png");
            this.imageList1.Images.SetKeyName(5, "SpeakerGroup_Error_16x16.png");
            this.imageList1.Images.SetKeyName(6, "Speaker_Lock_16x16.png");
            this.imageList1.Images.SetKeyName(7, "Speaker_Error_16x16.png");
            // 
            // OuterTablePanel
            // 
            this.OuterTablePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.OuterTablePanel.ColumnCount = 1;
            this.OuterTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.OuterTablePanel.Controls.Add(this.SearchTableLayout, 0, 0);
            this.OuterTablePanel.Controls.Add(this.loadingUserControl1, 0, 1);
            this.OuterTablePanel.Controls.Add(this.speakersTreeView, 0, 2);
            this.OuterTablePanel.Controls.Add(this.SearchListView, 0, 3);
            this.OuterTablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.OuterTablePanel.Location = new System.Drawing.Point(0, 0);
            this.OuterTablePanel.Margin = new System.Windows.Forms.Padding(0);
            this.OuterTablePanel.Name = "OuterTablePanel";
            this.OuterTablePanel.RowCount = 4;
            this.OuterTablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.OuterTablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.OuterTablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.OuterTablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.OuterTablePanel.Size = new System.Drawing.Size(491, 678);
            this.OuterTablePanel.TabIndex = 2;
            // 
            // SearchTableLayout
            // 
            this.SearchTableLayout.AutoSize = true;
            this.SearchTableLayout.ColumnCount = 3;
            this.SearchTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.SearchTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.SearchTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.SearchTableLayout.Controls.Add(this.textBox1, 2, 0);
            this.SearchTableLayout.Controls.Add(this.SearchLabel, 1, 0);
            this.SearchTableLayout.Controls.Add(this.ClearSearchButton, 0, 0);
            this.SearchTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SearchTableLayout.Location = new System.Drawing.Point(3, 3);
            this.SearchTableLayout.Name = "SearchTableLayout";
            this.SearchTableLayout.RowCount = 1;
            this.SearchTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.SearchTableLayout.Size = new System.Drawing.Size(485, 20);
            this.SearchTableLayout.TabIndex = 2;
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.Location = new System.Drawing.Point(85, 0);
            this.textBox1.Margin = new System.Windows.Forms.Padding(0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(400, 20);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextChanged += new System.EventHandler(this.SearchField_TextChanged);
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SearchField_KeyDown);
            // 
            // SearchLabel
            // 
            this.SearchLabel.AutoSize = true;
            this.SearchLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SearchLabel.Location = new System.Drawing.Point(44, 0);
            this.SearchLabel.Margin = new System.Windows.Forms.Padding(0);
            this.SearchLabel.Name = "SearchLabel";
            this.SearchLabel.Size = new System.Drawing.Size(41, 20);
            this.SearchLabel.TabIndex = 1;
            this.SearchLabel.Text = "Search";
            this.SearchLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ClearSearchButton
            // 
            this.ClearSearchButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ClearSearchButton.Location = new System.Drawing.Point(0, 0);
            this.ClearSearchButton.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.ClearSearchButton.Name = "ClearSearchButton";
            this.ClearSearchButton.Size = new System.Drawing.Size(41, 20);
            this.ClearSearchButton.TabIndex = 2;
            this.ClearSearchButton.Text = "Clear";
            this.ClearSearchButton.UseVisualStyleBackColor = true;
            this.ClearSearchButton.Visible = false;
            this.ClearSearchButton.Click += new System.EventHandler(this.ClearSearchButton_Click);
            // 
            // SearchListView
            // 
            this.SearchListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.SearchListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SearchListView.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SearchListView.LargeImageList = this.imageList1;
            this.SearchListView.Location = new System.Drawing.Point(3, 71);
            this.SearchListView.MultiSelect = false;
            this.SearchListView.Name = "SearchListView";
            this.SearchListView.ShowItemToolTips = true;
            this.SearchListView.Size = new System.Drawing.Size(485, 604);
            this.SearchListView.SmallImageList = this.imageList1;
            this.SearchListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.SearchListView.TabIndex = 3;
            this.SearchListView.UseCompatibleStateImageBehavior = false;
            this.SearchListView.View = System.Windows.Forms.View.List;
            this.SearchListView.DoubleClick += new System.EventHandler(this.SearchListView_DoubleClick);
            // 
            // loadingUserControl1
            // 
            this.loadingUserControl1.BackColor = System.Drawing.SystemColors.Window;
            this.loadingUserControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.loadingUserControl1.Location = new System.Drawing.Point(0, 26);
            this.loadingUserControl1.Margin = new System.Windows.Forms.Padding(0);
            this.loadingUserControl1.Name = "loadingUserControl1";
            this.loadingUserControl1.Padding = new System.Windows.Forms.Padding(3);
            this.loadingUserControl1.Size = new System.Drawing.Size(491, 22);
            this.loadingUserControl1.TabIndex = 1;
            // 
            // SpeakerTreeViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.OuterTablePanel);
            this.Name = "SpeakerTreeViewControl";
            this.Size = new System.Drawing.Size(491, 678);
            this.OuterTablePanel.ResumeLayout(false);
            this.OuterTablePanel.PerformLayout();
            this.SearchTableLayout.ResumeLayout(false);
            this.SearchTableLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TreeView speakersTreeView;
        private LoadingUserControl loadingUserControl1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.TableLayoutPanel OuterTablePanel;
        private System.Windows.Forms.TableLayoutPanel SearchTableLayout;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label SearchLabel;
        private System.Windows.Forms.Button ClearSearchButton;
        private System.Windows.Forms.ListView SearchListView;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
