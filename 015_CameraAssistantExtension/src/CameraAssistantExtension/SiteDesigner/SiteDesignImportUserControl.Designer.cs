namespace CameraAssistantExtension.SiteDesigner
{
    partial class SiteDesignImportUserControl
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
            this.siteDesignImportWizardUserControl = new CameraAssistantExtension.SiteDesigner.UI.SiteDesignImportWizardUserControl();
            this.wizardContainer = new System.Windows.Forms.Panel();
            this.wizardContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // siteDesignImportWizardUserControl
            // 
            this.siteDesignImportWizardUserControl.BackColor = System.Drawing.SystemColors.Window;
            this.siteDesignImportWizardUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.siteDesignImportWizardUserControl.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.siteDesignImportWizardUserControl.Location = new System.Drawing.Point(0, 0);
            this.siteDesignImportWizardUserControl.Name = "siteDesignImportWizardUserControl";
            this.siteDesignImportWizardUserControl.Size = new System.Drawing.Size(1085, 779);
            this.siteDesignImportWizardUserControl.TabIndex = 0;
            // 
            // wizardContainer
            // 
            this.wizardContainer.BackColor = System.Drawing.SystemColors.Window;
            this.wizardContainer.Controls.Add(this.siteDesignImportWizardUserControl);
            this.wizardContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardContainer.Location = new System.Drawing.Point(0, 0);
            this.wizardContainer.Name = "wizardContainer";
            this.wizardContainer.Size = new System.Drawing.Size(1085, 779);
            this.wizardContainer.TabIndex = 1;
            // 
            // SiteDesignImportUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.wizardContainer);
            this.DoubleBuffered = true;
            this.Name = "SiteDesignImportUserControl";
            this.Size = new System.Drawing.Size(1085, 779);
            this.wizardContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel wizardContainer;
    }
}
