namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    partial class TabLinkBar
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (selectedTabLinkButton != null)
                    selectedTabLinkButton.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabLinkBar));
            this.tabButtonsFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // tabButtonsFlowLayoutPanel
            // 
            this.tabButtonsFlowLayoutPanel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.tabButtonsFlowLayoutPanel, "tabButtonsFlowLayoutPanel");
            this.tabButtonsFlowLayoutPanel.Name = "tabButtonsFlowLayoutPanel";
            // 
            // TabLinkBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabButtonsFlowLayoutPanel);
            this.Name = "TabLinkBar";
            this.Load += new System.EventHandler(this.TabLinkBar_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel tabButtonsFlowLayoutPanel;
    }
}
