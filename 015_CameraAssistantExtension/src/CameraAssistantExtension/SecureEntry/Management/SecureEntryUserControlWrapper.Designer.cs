namespace CameraAssistantExtension.SecureEntry.Management
{
    partial class SecureEntryUserControlWrapper
    {
        private System.Windows.Forms.Integration.ElementHost secureEntryUserControlHost;
        private CameraAssistantExtension.SecureEntry.Management.UI.SecureEntryUserControl secureEntryUserControl1;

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
                secureEntryUserControl1?.Dispose();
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
			this.secureEntryUserControlHost = new System.Windows.Forms.Integration.ElementHost();
			this.secureEntryUserControl1 = new CameraAssistantExtension.SecureEntry.Management.UI.SecureEntryUserControl();
			this.SuspendLayout();
			// 
			// secureEntryUserControlHost
			// 
			this.secureEntryUserControlHost.Dock = System.Windows.Forms.DockStyle.Fill;
			this.secureEntryUserControlHost.Location = new System.Drawing.Point(0, 0);
			this.secureEntryUserControlHost.Name = "secureEntryUserControlHost";
			this.secureEntryUserControlHost.Size = new System.Drawing.Size(774, 573);
			this.secureEntryUserControlHost.TabIndex = 1;
			this.secureEntryUserControlHost.Text = "elementHost1";
			this.secureEntryUserControlHost.Child = this.secureEntryUserControl1;
			// 
			// SecureEntryUserControlWrapper
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.secureEntryUserControlHost);
			this.Name = "SecureEntryUserControlWrapper";
			this.Size = new System.Drawing.Size(774, 573);
			this.ResumeLayout(false);
        }

        #endregion
    }
}
