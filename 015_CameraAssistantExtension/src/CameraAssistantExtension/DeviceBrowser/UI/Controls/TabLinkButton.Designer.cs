namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    partial class TabLinkButton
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabLinkButton));
            this.label = new System.Windows.Forms.Label();
            this.underlinePanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            this.label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Control_MouseClick);
            // 
            // underlinePanel
            // 
            resources.ApplyResources(this.underlinePanel, "underlinePanel");
            this.underlinePanel.BackColor = System.Drawing.Color.Gold;
            this.underlinePanel.Name = "underlinePanel";
            this.underlinePanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Control_MouseClick);
            // 
            // TabLinkButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.underlinePanel);
            this.Controls.Add(this.label);
            this.Name = "TabLinkButton";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label;
        private System.Windows.Forms.Panel underlinePanel;
    }
}
