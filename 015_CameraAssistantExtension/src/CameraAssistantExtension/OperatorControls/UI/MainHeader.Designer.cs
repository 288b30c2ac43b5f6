namespace CameraAssistantExtension.OperatorControls.UI
{
    partial class MainHeader
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainHeader));
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.OpenLibraryButton = new System.Windows.Forms.ToolStripButton();
            this.InfoIcon = new System.Windows.Forms.ToolStripButton();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OpenLibraryButton,
            this.InfoIcon});
            this.toolStrip.Name = "toolStrip";
            // 
            // OpenLibraryButton
            // 
            this.OpenLibraryButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.OpenLibraryButton.Image = global::CameraAssistantExtension.Properties.Resources.Library_18x17;
            resources.ApplyResources(this.OpenLibraryButton, "OpenLibraryButton");
            this.OpenLibraryButton.Name = "OpenLibraryButton";
            // 
            // InfoIcon
            // 
            this.InfoIcon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.InfoIcon.Image = global::CameraAssistantExtension.Properties.Resources.Info_16x16_whitespace;
            resources.ApplyResources(this.InfoIcon, "InfoIcon");
            this.InfoIcon.Name = "InfoIcon";
            // 
            // MainHeader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Controls.Add(this.toolStrip);
            this.Name = "MainHeader";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton OpenLibraryButton;
        private System.Windows.Forms.ToolStripButton InfoIcon;
    }
}
