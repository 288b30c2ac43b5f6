namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    partial class FlatTabControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatTabControl));
            this.buttonFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // buttonFlowLayoutPanel
            // 
            resources.ApplyResources(this.buttonFlowLayoutPanel, "buttonFlowLayoutPanel");
            this.buttonFlowLayoutPanel.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.buttonFlowLayoutPanel.ForeColor = System.Drawing.Color.White;
            this.buttonFlowLayoutPanel.Name = "buttonFlowLayoutPanel";
            // 
            // contentPanel
            // 
            this.contentPanel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.contentPanel, "contentPanel");
            this.contentPanel.Name = "contentPanel";
            // 
            // FlatTabControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.buttonFlowLayoutPanel);
            this.Name = "FlatTabControl";
            this.Load += new System.EventHandler(this.FlatTabControl_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel buttonFlowLayoutPanel;
        private System.Windows.Forms.Panel contentPanel;
    }
}
