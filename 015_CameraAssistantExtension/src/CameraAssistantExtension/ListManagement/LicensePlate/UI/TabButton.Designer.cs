namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    partial class TabButton {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabButton));
            this.content = new System.Windows.Forms.TableLayoutPanel();
            this.icon = new System.Windows.Forms.PictureBox();
            this.text = new System.Windows.Forms.Label();
            this.roundedPanel = new RoundedPanel();
            this.content.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
            this.roundedPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // content
            // 
            this.content.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.content, "content");
            this.content.Controls.Add(this.icon, 1, 0);
            this.content.Controls.Add(this.text, 2, 0);
            this.content.Name = "content";
            // 
            // icon
            // 
            resources.ApplyResources(this.icon, "icon");
            this.icon.Image = global::CameraAssistantExtension.Properties.Resources.Add_16x16;
            this.icon.Name = "icon";
            this.icon.TabStop = false;
            // 
            // text
            // 
            resources.ApplyResources(this.text, "text");
            this.text.Name = "text";
            // 
            // roundedPanel
            // 
            this.roundedPanel.BorderBottom = false;
            this.roundedPanel.BorderColor = System.Drawing.Color.DarkOrange;
            this.roundedPanel.BorderLeft = true;
            this.roundedPanel.BorderRight = true;
            this.roundedPanel.BorderTop = true;
            this.roundedPanel.Controls.Add(this.content);
            this.roundedPanel.CornerRadius = 10;
            resources.ApplyResources(this.roundedPanel, "roundedPanel");
            this.roundedPanel.FillColor = System.Drawing.Color.Gray;
            this.roundedPanel.LineWidth = 1;
            this.roundedPanel.Name = "roundedPanel";
            this.roundedPanel.RoundedBottomLeft = false;
            this.roundedPanel.RoundedBottomRight = false;
            this.roundedPanel.RoundedTopLeft = true;
            this.roundedPanel.RoundedTopRight = true;
            // 
            // TabButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.roundedPanel);
            this.Name = "TabButton";
            this.content.ResumeLayout(false);
            this.content.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
            this.roundedPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel content;
        private System.Windows.Forms.PictureBox icon;
        private System.Windows.Forms.Label text;
        private RoundedPanel roundedPanel;
    }
}
