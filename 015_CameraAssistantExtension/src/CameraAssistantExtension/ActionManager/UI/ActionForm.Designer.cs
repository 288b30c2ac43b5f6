namespace CameraAssistantExtension.ActionManager.UI
{
    partial class ActionForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionForm));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.parameterPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.headerPanel = new System.Windows.Forms.TableLayoutPanel();
            this.closeIcon = new System.Windows.Forms.PictureBox();
            this.saveInfoContainer = new System.Windows.Forms.Integration.ElementHost();
            this.saveInfo = new Telvonex.OptimizerCommon.UI.Controls.FlashingMessage();
            this.editableTitle = new CameraAssistantExtension.ActionManager.UI.EditableTitle();
            this.tableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.closeIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.parameterPanel, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.editableTitle, 0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // parameterPanel
            // 
            resources.ApplyResources(this.parameterPanel, "parameterPanel");
            this.parameterPanel.Name = "parameterPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.headerPanel, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // headerPanel
            // 
            this.headerPanel.BackColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.headerPanel, "headerPanel");
            this.headerPanel.Controls.Add(this.closeIcon, 1, 0);
            this.headerPanel.Controls.Add(this.saveInfoContainer, 0, 0);
            this.headerPanel.Name = "headerPanel";
            // 
            // closeIcon
            // 
            resources.ApplyResources(this.closeIcon, "closeIcon");
            this.closeIcon.Image = global::CameraAssistantExtension.Properties.Resources.Clear_12x12;
            this.closeIcon.Name = "closeIcon";
            this.closeIcon.TabStop = false;
            // 
            // saveInfoContainer
            // 
            resources.ApplyResources(this.saveInfoContainer, "saveInfoContainer");
            this.saveInfoContainer.Name = "saveInfoContainer";
            this.saveInfoContainer.Child = this.saveInfo;
            // 
            // editableTitle
            // 
            this.editableTitle.AllowEdit = false;
            resources.ApplyResources(this.editableTitle, "editableTitle");
            this.editableTitle.Name = "editableTitle";
            this.editableTitle.Title = "New preset";
            // 
            // ActionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ActionForm";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.closeIcon)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel headerPanel;
        private System.Windows.Forms.PictureBox closeIcon;
        private System.Windows.Forms.Integration.ElementHost saveInfoContainer;
        private Telvonex.OptimizerCommon.UI.Controls.FlashingMessage saveInfo;
        private EditableTitle editableTitle;
        private System.Windows.Forms.Panel parameterPanel;
    }
}
