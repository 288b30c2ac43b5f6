namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    partial class LpListSmartClientWindow {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LpListSmartClientWindow));
            this.lpListManagementUserControl = new LpListManagementUserControl();
            this.SuspendLayout();
            // 
            // lpListManagementUserControl
            // 
            resources.ApplyResources(this.lpListManagementUserControl, "lpListManagementUserControl");
            this.lpListManagementUserControl.BackColor = System.Drawing.Color.White;
            this.lpListManagementUserControl.Name = "lpListManagementUserControl";
            // 
            // LpListSmartClientWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lpListManagementUserControl);
            this.Name = "LpListSmartClientWindow";
            this.Shown += new System.EventHandler(this.LpListSmartClientWindow_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private LpListManagementUserControl lpListManagementUserControl;
    }
}
