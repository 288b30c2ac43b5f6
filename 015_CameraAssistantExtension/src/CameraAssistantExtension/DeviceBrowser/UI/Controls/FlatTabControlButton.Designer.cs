namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    partial class FlatTabControlButton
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatTabControlButton));
            this.label = new System.Windows.Forms.Label();
            this.yellowBarPanel = new System.Windows.Forms.Panel();
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this.borderPanel = new Telvonex.OptimizerCommon.UI.Elements.BorderPanel();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            this.label.Click += new System.EventHandler(this.Label_Click);
            // 
            // yellowBarPanel
            // 
            this.yellowBarPanel.BackColor = System.Drawing.SystemColors.Info;
            resources.ApplyResources(this.yellowBarPanel, "yellowBarPanel");
            this.yellowBarPanel.Name = "yellowBarPanel";
            // 
            // iconPictureBox
            // 
            resources.ApplyResources(this.iconPictureBox, "iconPictureBox");
            this.iconPictureBox.Image = global::CameraAssistantExtension.Properties.Resources.StatusIcon;
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.TabStop = false;
            // 
            // borderPanel
            // 
            this.borderPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.borderPanel, "borderPanel");
            this.borderPanel.Name = "borderPanel";
            // 
            // FlatTabControlButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.iconPictureBox);
            this.Controls.Add(this.borderPanel);
            this.Controls.Add(this.yellowBarPanel);
            this.Controls.Add(this.label);
            this.DoubleBuffered = true;
            this.Name = "FlatTabControlButton";
            this.Click += new System.EventHandler(this.FlatTabControlButton_Click);
            this.ParentChanged += new System.EventHandler(this.FlatTabControlButton_ParentChanged);
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label;
        private System.Windows.Forms.Panel yellowBarPanel;
        private System.Windows.Forms.PictureBox iconPictureBox;
        private Telvonex.OptimizerCommon.UI.Elements.BorderPanel borderPanel;
    }
}
