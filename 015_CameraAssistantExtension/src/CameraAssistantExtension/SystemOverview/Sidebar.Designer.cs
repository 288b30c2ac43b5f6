using CameraAssistantExtension.SystemOverview;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace CameraAssistantExtension.SystemOverview
{
    partial class Sidebar
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Sidebar));
            this.panel3 = new System.Windows.Forms.Panel();
            this.labelMachineSidebar = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.serviceHeadingPanel = new CameraAssistantExtension.SystemOverview.SidebarHeadingPanel();
            this.moduleHeadingPanel = new CameraAssistantExtension.SystemOverview.SidebarHeadingPanel();
            this.sessionHeadingPanel = new CameraAssistantExtension.SystemOverview.SidebarHeadingPanel();
            this.siteControllerPanel = new CameraAssistantExtension.SystemOverview.SidebarHeadingPanel();
            this.panel3.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel3.Controls.Add(this.labelMachineSidebar);
            this.panel3.Name = "panel3";
            // 
            // labelMachineSidebar
            // 
            resources.ApplyResources(this.labelMachineSidebar, "labelMachineSidebar");
            this.labelMachineSidebar.Name = "labelMachineSidebar";
            // 
            // flowLayoutPanel1
            //             
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.flowLayoutPanel1.Controls.Add(this.serviceHeadingPanel);
            this.flowLayoutPanel1.Controls.Add(this.moduleHeadingPanel);
            this.flowLayoutPanel1.Controls.Add(this.sessionHeadingPanel);
            this.flowLayoutPanel1.Controls.Add(this.siteControllerPanel);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // serviceHeadingPanel
            // 
            resources.ApplyResources(this.serviceHeadingPanel, "serviceHeadingPanel");
            this.serviceHeadingPanel.BackColor = System.Drawing.Color.Transparent;
            this.serviceHeadingPanel.Name = "serviceHeadingPanel";
            // 
            // moduleHeadingPanel
            // 
            resources.ApplyResources(this.moduleHeadingPanel, "moduleHeadingPanel");
            this.moduleHeadingPanel.BackColor = System.Drawing.Color.Transparent;
            this.moduleHeadingPanel.Name = "moduleHeadingPanel";
            // 
            // sessionHeadingPanel
            // 
            resources.ApplyResources(this.sessionHeadingPanel, "sessionHeadingPanel");
            this.sessionHeadingPanel.BackColor = System.Drawing.Color.Transparent;
            this.sessionHeadingPanel.Name = "sessionHeadingPanel";
            // 
            // siteControllerPanel
            // 
            resources.ApplyResources(this.siteControllerPanel, "siteControllerPanel");
            this.siteControllerPanel.BackColor = System.Drawing.Color.Transparent;
            this.siteControllerPanel.Name = "siteControllerPanel";
            // 
            // Sidebar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "Sidebar";
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Panel panel3;
        private Label labelMachineSidebar;
        private FlowLayoutPanel flowLayoutPanel1;
        private SidebarHeadingPanel serviceHeadingPanel;
        private SidebarHeadingPanel moduleHeadingPanel;
        private SidebarHeadingPanel sessionHeadingPanel;
        private SidebarHeadingPanel siteControllerPanel;
    }
}
