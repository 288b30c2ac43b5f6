/*
 * Hosts the WPF MetadataConfigurationUserControl inside a Windows Forms ItemNodeUserControl, using
 * an ElementHost docked to fill the whole control. The constructor records a tracking event before
 * it builds the controls.
 */
using System.ComponentModel;
using System.Windows.Forms.Integration;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.Metadata
{
    public class MetadataConfigurationUserControlWrapper : ItemNodeUserControl
    {
        private System.Windows.Forms.Integration.ElementHost elementHost;
        private MetadataConfigurationUserControl metadataConfigurationUserControl1;
        private IContainer components = null;

        public MetadataConfigurationUserControlWrapper()
        {
            Tracker.Instance.TrackEvent("Metadata Configuration Page Loaded");

            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) components?.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.elementHost = new ElementHost();
            this.metadataConfigurationUserControl1 = new MetadataConfigurationUserControl();
            this.SuspendLayout();
            // elementHost
            this.elementHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost.Location = new System.Drawing.Point(0, 0);
            this.elementHost.Name = "elementHost";
            this.elementHost.Size = new System.Drawing.Size(893, 467);
            this.elementHost.TabIndex = 1;
            this.elementHost.Text = "elementHost";
            this.elementHost.Child = this.metadataConfigurationUserControl1;
            // MetadataConfigurationUserControlWrapper
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.elementHost);
            this.DoubleBuffered = true;
            this.Name = "MetadataConfigurationUserControlWrapper";
            this.Size = new System.Drawing.Size(893, 467);
            this.ResumeLayout(false);
        }
    }
}
