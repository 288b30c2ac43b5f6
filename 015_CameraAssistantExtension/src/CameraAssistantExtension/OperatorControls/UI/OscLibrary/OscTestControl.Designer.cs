namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    partial class OscTestControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OscTestControl));
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.cameraLink = new System.Windows.Forms.LinkLabel();
            this.testControlButton = new System.Windows.Forms.Button();
            this.statusIcon = new System.Windows.Forms.PictureBox();
            this.deviceMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.cameraLink, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.testControlButton, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.statusIcon, 2, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // cameraLink
            // 
            resources.ApplyResources(this.cameraLink, "cameraLink");
            this.cameraLink.Name = "cameraLink";
            this.cameraLink.TabStop = true;
            // 
            // testControlButton
            // 
            resources.ApplyResources(this.testControlButton, "testControlButton");
            this.testControlButton.FlatAppearance.BorderSize = 0;
            this.testControlButton.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.testControlButton.Name = "testControlButton";
            this.testControlButton.UseVisualStyleBackColor = true;
            // 
            // statusIcon
            // 
            resources.ApplyResources(this.statusIcon, "statusIcon");
            this.statusIcon.Image = global::CameraAssistantExtension.Properties.Resources.Check_16x16;
            this.statusIcon.Name = "statusIcon";
            this.statusIcon.TabStop = false;
            // 
            // deviceMenu
            // 
            this.deviceMenu.Name = "deviceMenu";
            resources.ApplyResources(this.deviceMenu, "deviceMenu");
            // 
            // OscTestControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "OscTestControl";
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusIcon)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button testControlButton;
        private System.Windows.Forms.LinkLabel cameraLink;
        private System.Windows.Forms.ContextMenuStrip deviceMenu;
        private System.Windows.Forms.PictureBox statusIcon;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
