/*
 * WinForms admin panel that hosts the WPF SecureEntryUserControl through an ElementHost filling
 * the whole panel. It logs a tracking event each time one is created.
 */
using CameraAssistantExtension.SecureEntry.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms.Integration;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.SecureEntry
{
    public class SecureEntryUserControlWrapper : ItemNodeUserControl
    {
        private ElementHost secureEntryUserControlHost;
        SecureEntryUserControl secureEntryUserControl1;
        private IContainer components = null;

        public SecureEntryUserControlWrapper()
        {
            Tracker.Instance.TrackEvent("Telvonex Secure Entry Loaded");
            InitializeComponent();
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The hosted WPF control is disposed whatever the value of disposing, and that in turn
            // disposes its view model.
            if (secureEntryUserControl1 != null)
                secureEntryUserControl1.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the host and its WPF child are set up, then resumed without
        /// forcing a layout pass. The 774x573 sizes are only starting values, since the host docks
        /// to fill.
        /// </summary>
        private void InitializeComponent()
        {
            this.secureEntryUserControlHost = new ElementHost();
            this.secureEntryUserControl1 = new SecureEntryUserControl();

            this.SuspendLayout();

            // secureEntryUserControlHost
            this.secureEntryUserControlHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.secureEntryUserControlHost.Location = new System.Drawing.Point(0, 0);
            this.secureEntryUserControlHost.Name = "secureEntryUserControlHost";
            this.secureEntryUserControlHost.Size = new System.Drawing.Size(774, 573);
            this.secureEntryUserControlHost.TabIndex = 1;
            this.secureEntryUserControlHost.Text = "elementHost1";
            this.secureEntryUserControlHost.Child = this.secureEntryUserControl1;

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
