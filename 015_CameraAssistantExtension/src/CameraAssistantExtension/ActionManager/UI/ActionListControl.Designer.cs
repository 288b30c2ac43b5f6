namespace CameraAssistantExtension.ActionManager.UI
{
    partial class ActionListControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionListControl));
            this.actionTiles = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.addActionButton = new CameraAssistantExtension.ActionManager.UI.AddActionButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // actionTiles
            // 
            resources.ApplyResources(this.actionTiles, "actionTiles");
            this.actionTiles.BackColor = System.Drawing.Color.White;
            this.actionTiles.Name = "actionTiles";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.Controls.Add(this.actionTiles, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.addActionButton, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // addActionButton
            // 
            this.addActionButton.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.addActionButton, "addActionButton");
            this.addActionButton.Name = "addActionButton";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Name = "panel1";
            // 
            // ActionListControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel1);
            this.Name = "ActionListControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel actionTiles;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private AddActionButton addActionButton;
        private System.Windows.Forms.Panel panel1;
    }
}
