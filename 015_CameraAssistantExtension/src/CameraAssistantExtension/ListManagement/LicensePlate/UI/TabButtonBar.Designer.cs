namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    partial class TabButtonBar {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabButtonBar));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.blueLine = new System.Windows.Forms.Panel();
            this.tabPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tabButton1 = new TabButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.tabPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.blueLine, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tabPanel, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // blueLine
            // 
            this.blueLine.BackColor = System.Drawing.SystemColors.MenuHighlight;
            resources.ApplyResources(this.blueLine, "blueLine");
            this.blueLine.Name = "blueLine";
            // 
            // tabPanel
            // 
            resources.ApplyResources(this.tabPanel, "tabPanel");
            this.tabPanel.Controls.Add(this.tabButton1, 0, 0);
            this.tabPanel.Name = "tabPanel";
            // 
            // tabButton1
            // 
            resources.ApplyResources(this.tabButton1, "tabButton1");
            this.tabButton1.BackColor = System.Drawing.Color.Transparent;
            this.tabButton1.Data = null;
            this.tabButton1.Icon = ((System.Drawing.Image)(resources.GetObject("tabButton1.Icon")));
            this.tabButton1.IsSelected = true;
            this.tabButton1.Name = "tabButton1";
            // 
            // TabButtonBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "TabButtonBar";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tabPanel.ResumeLayout(false);
            this.tabPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel blueLine;
        private System.Windows.Forms.TableLayoutPanel tabPanel;
        private TabButton tabButton1;
    }
}
