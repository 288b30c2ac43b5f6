/*
 * Admin detail panel that hosts a password manager control inside a wrapper panel, with layout and
 * text applied from resources. When the panel is validated, it asks the inner control to prompt a
 * refresh. Any exception from that call is reported to the tracker and swallowed, so validation
 * carries on.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CameraAssistantExtension.PasswordManagement.Forms;

namespace CameraAssistantExtension.PasswordManagement
{
    public class AccountManagementUserControl : VideoOS.Platform.Admin.ItemNodeUserControl
    {
        private PasswordManagerUserControl passwordManagerUserControl;
        private Panel wrapperPanel;
        private System.ComponentModel.IContainer components = null;

        public AccountManagementUserControl()
        {
            InitializeComponent();
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
                passwordManagerUserControl.PromptRefresh();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while both controls are built and resumed once at the end, so
        /// resource values are applied in a single pass.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountManagementUserControl));
            this.passwordManagerUserControl = new PasswordManagement.Forms.PasswordManagerUserControl();
            this.wrapperPanel = new System.Windows.Forms.Panel();
            this.wrapperPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // passwordManagerUserControl
            // 
            resources.ApplyResources(this.passwordManagerUserControl, "passwordManagerUserControl");
            this.passwordManagerUserControl.BackColor = System.Drawing.Color.White;
            this.passwordManagerUserControl.BorderStyle = BorderStyle.Fixed3D;
            this.passwordManagerUserControl.Name = "passwordManagerUserControl";
            // 
            // wrapperPanel
            // 
            this.wrapperPanel.Controls.Add(this.passwordManagerUserControl);
            resources.ApplyResources(this.wrapperPanel, "wrapperPanel");
            this.wrapperPanel.Name = "wrapperPanel";
            // 
            // AccountManagementUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wrapperPanel);
            this.Name = "AccountManagementUserControl";
            this.wrapperPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
