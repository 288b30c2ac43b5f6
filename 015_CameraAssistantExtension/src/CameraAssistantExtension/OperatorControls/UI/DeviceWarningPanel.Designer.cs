namespace CameraAssistantExtension.OperatorControls.UI
{
    partial class DeviceWarningPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceWarningPanel));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.errorMessage = new System.Windows.Forms.Label();
            this.deviceListText = new System.Windows.Forms.Label();
            this.continueLink = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.errorMessage, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.deviceListText, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.continueLink, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // errorMessage
            // 
            resources.ApplyResources(this.errorMessage, "errorMessage");
            this.errorMessage.Name = "errorMessage";
            // 
            // deviceListText
            // 
            resources.ApplyResources(this.deviceListText, "deviceListText");
            this.deviceListText.Name = "deviceListText";
            // 
            // continueLink
            // 
            resources.ApplyResources(this.continueLink, "continueLink");
            this.continueLink.Name = "continueLink";
            this.continueLink.TabStop = true;
            // 
            // DeviceWarningPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DeviceWarningPanel";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label errorMessage;
        private System.Windows.Forms.Label deviceListText;
        private System.Windows.Forms.LinkLabel continueLink;
    }
}
