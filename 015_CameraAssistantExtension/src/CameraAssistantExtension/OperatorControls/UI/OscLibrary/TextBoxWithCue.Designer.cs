namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    partial class TextBoxWithCue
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextBoxWithCue));
            this.borderPanel = new System.Windows.Forms.Panel();
            this.paddingPanel = new System.Windows.Forms.TableLayoutPanel();
            this.cueLabel = new System.Windows.Forms.Label();
            this.validationPanel = new System.Windows.Forms.Panel();
            this.checkIcon = new System.Windows.Forms.PictureBox();
            this.errorLabel = new System.Windows.Forms.Label();
            this.input = new System.Windows.Forms.TextBox();
            this.borderPanel.SuspendLayout();
            this.paddingPanel.SuspendLayout();
            this.validationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // borderPanel
            // 
            resources.ApplyResources(this.borderPanel, "borderPanel");
            this.borderPanel.BackColor = System.Drawing.Color.LightGray;
            this.borderPanel.Controls.Add(this.paddingPanel);
            this.borderPanel.Name = "borderPanel";
            // 
            // paddingPanel
            // 
            resources.ApplyResources(this.paddingPanel, "paddingPanel");
            this.paddingPanel.BackColor = System.Drawing.Color.White;
            this.paddingPanel.Controls.Add(this.cueLabel, 0, 0);
            this.paddingPanel.Controls.Add(this.validationPanel, 1, 0);
            this.paddingPanel.Controls.Add(this.input, 0, 1);
            this.paddingPanel.Name = "paddingPanel";
            // 
            // cueLabel
            // 
            resources.ApplyResources(this.cueLabel, "cueLabel");
            this.cueLabel.ForeColor = System.Drawing.Color.LightGray;
            this.cueLabel.Name = "cueLabel";
            // 
            // validationPanel
            // 
            resources.ApplyResources(this.validationPanel, "validationPanel");
            this.validationPanel.Controls.Add(this.checkIcon);
            this.validationPanel.Controls.Add(this.errorLabel);
            this.validationPanel.Name = "validationPanel";
            // 
            // checkIcon
            // 
            resources.ApplyResources(this.checkIcon, "checkIcon");
            this.checkIcon.Image = global::CameraAssistantExtension.Properties.Resources.Check_16x16;
            this.checkIcon.Name = "checkIcon";
            this.checkIcon.TabStop = false;
            // 
            // errorLabel
            // 
            resources.ApplyResources(this.errorLabel, "errorLabel");
            this.errorLabel.ForeColor = System.Drawing.Color.LightGray;
            this.errorLabel.Name = "errorLabel";
            // 
            // input
            // 
            this.input.BackColor = System.Drawing.Color.White;
            this.input.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.paddingPanel.SetColumnSpan(this.input, 2);
            resources.ApplyResources(this.input, "input");
            this.input.Name = "input";
            // 
            // TextBoxWithCue
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.borderPanel);
            this.Name = "TextBoxWithCue";
            this.borderPanel.ResumeLayout(false);
            this.borderPanel.PerformLayout();
            this.paddingPanel.ResumeLayout(false);
            this.paddingPanel.PerformLayout();
            this.validationPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel borderPanel;
        private System.Windows.Forms.TableLayoutPanel paddingPanel;
        private System.Windows.Forms.Label cueLabel;
        private System.Windows.Forms.Panel validationPanel;
        private System.Windows.Forms.Label errorLabel;
        private System.Windows.Forms.PictureBox checkIcon;
        private System.Windows.Forms.TextBox input;
    }
}
