namespace CameraAssistantExtension.ActionManager.UI
{
    partial class ActionListItem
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionListItem));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.description = new System.Windows.Forms.RichTextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.icon = new System.Windows.Forms.PictureBox();
            this.deleteIcon = new System.Windows.Forms.PictureBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.border = new System.Windows.Forms.Panel();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deleteIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.Controls.Add(this.description, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.nameLabel, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.icon, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.deleteIcon, 2, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // description
            // 
            this.description.BackColor = System.Drawing.SystemColors.Control;
            this.description.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tableLayoutPanel.SetColumnSpan(this.description, 3);
            this.description.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.description, "description");
            this.description.Name = "description";
            this.description.ReadOnly = true;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoEllipsis = true;
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.UseMnemonic = false;
            // 
            // icon
            // 
            this.icon.Image = global::CameraAssistantExtension.Properties.Resources.ActionPreset;
            resources.ApplyResources(this.icon, "icon");
            this.icon.Name = "icon";
            this.icon.TabStop = false;
            // 
            // deleteIcon
            // 
            resources.ApplyResources(this.deleteIcon, "deleteIcon");
            this.deleteIcon.Image = global::CameraAssistantExtension.Properties.Resources.Delete_14x17;
            this.deleteIcon.Name = "deleteIcon";
            this.deleteIcon.TabStop = false;
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 10000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            // 
            // border
            // 
            resources.ApplyResources(this.border, "border");
            this.border.Name = "border";
            // 
            // ActionListItem
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.border);
            this.Name = "ActionListItem";
            this.tableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deleteIcon)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.RichTextBox description;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.PictureBox icon;
        private System.Windows.Forms.PictureBox deleteIcon;
        private System.Windows.Forms.Panel border;
    }
}
