namespace CameraAssistantExtension.OperatorControls.UI
{
    partial class OscFeatureListItem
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OscFeatureListItem));
            this.nameLabel = new System.Windows.Forms.Label();
            this.icon = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.descriptionTable = new System.Windows.Forms.TableLayoutPanel();
            this.multilineDescription = new System.Windows.Forms.Label();
            this.headerImagePanel = new System.Windows.Forms.Panel();
            this.infoIcon = new System.Windows.Forms.PictureBox();
            this.toggle = new System.Windows.Forms.PictureBox();
            this.delete = new System.Windows.Forms.PictureBox();
            this.infoTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.marqueeBar = new Telvonex.OptimizerCommon.UI.Controls.MarqueeBar();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
            this.tableLayoutPanel.SuspendLayout();
            this.descriptionTable.SuspendLayout();
            this.headerImagePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toggle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.delete)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            // 
            // icon
            // 
            resources.ApplyResources(this.icon, "icon");
            this.icon.Image = global::CameraAssistantExtension.Properties.Resources.Feature_Custom_Editable_32x32;
            this.icon.Name = "icon";
            this.icon.TabStop = false;
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.Controls.Add(this.descriptionTable, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.icon, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.nameLabel, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.headerImagePanel, 2, 1);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // descriptionTable
            // 
            resources.ApplyResources(this.descriptionTable, "descriptionTable");
            this.tableLayoutPanel.SetColumnSpan(this.descriptionTable, 3);
            this.descriptionTable.Controls.Add(this.multilineDescription, 0, 0);
            this.descriptionTable.Name = "descriptionTable";
            // 
            // multilineDescription
            // 
            resources.ApplyResources(this.multilineDescription, "multilineDescription");
            this.multilineDescription.Name = "multilineDescription";
            // 
            // headerImagePanel
            // 
            this.headerImagePanel.Controls.Add(this.infoIcon);
            this.headerImagePanel.Controls.Add(this.toggle);
            this.headerImagePanel.Controls.Add(this.delete);
            resources.ApplyResources(this.headerImagePanel, "headerImagePanel");
            this.headerImagePanel.Name = "headerImagePanel";
            // 
            // infoIcon
            // 
            resources.ApplyResources(this.infoIcon, "infoIcon");
            this.infoIcon.Image = global::CameraAssistantExtension.Properties.Resources.Info_16x16;
            this.infoIcon.Name = "infoIcon";
            this.infoIcon.TabStop = false;
            // 
            // toggle
            // 
            this.toggle.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.toggle, "toggle");
            this.toggle.Image = global::CameraAssistantExtension.Properties.Resources.Toggle_On_42x34;
            this.toggle.Name = "toggle";
            this.toggle.TabStop = false;
            // 
            // delete
            // 
            this.delete.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.delete, "delete");
            this.delete.Image = global::CameraAssistantExtension.Properties.Resources.Delete_18x18;
            this.delete.Name = "delete";
            this.delete.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.marqueeBar, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.SetColumnSpan(this.marqueeBar, 3);
            // 
            // marqueeBar
            // 
            resources.ApplyResources(this.marqueeBar, "marqueeBar");
            this.marqueeBar.Name = "marqueeBar";
            // 
            // OscFeatureListItem
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "OscFeatureListItem";
            ((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.descriptionTable.ResumeLayout(false);
            this.descriptionTable.PerformLayout();
            this.headerImagePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.infoIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toggle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.delete)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.PictureBox icon;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel headerImagePanel;
        private System.Windows.Forms.PictureBox infoIcon;
        private System.Windows.Forms.PictureBox toggle;
        private System.Windows.Forms.ToolTip infoTooltip;
        private System.Windows.Forms.PictureBox delete;
        private Telvonex.OptimizerCommon.UI.Controls.MarqueeBar marqueeBar;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel descriptionTable;
        private System.Windows.Forms.Label multilineDescription;
    }
}
