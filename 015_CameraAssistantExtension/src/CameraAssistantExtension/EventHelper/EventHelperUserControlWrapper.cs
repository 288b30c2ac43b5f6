/*
 * Hosts the WPF event helper inside a Windows Forms admin node through an ElementHost docked to
 * fill the node. Disposing the wrapper disposes that control and, with it, its view model.
 * Construction records a load event before building the layout.
 */
namespace CameraAssistantExtension.EventHelper
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using VideoOS.Platform.Admin;

    public class EventHelperUserControlWrapper : ItemNodeUserControl
    {
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private EventHelperUserControl eventHelperUserControl1;

        private System.ComponentModel.IContainer components = null;

        public EventHelperUserControlWrapper() :
            base()
        {
            Tracker.Instance.TrackEvent("Telvonex Events Loaded");

            this.InitializeComponent();
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }

        #region Constructor & Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();

                this.eventHelperUserControl1?.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Creates the host and the WPF control, sets the control as the host's child and sizes
        /// both while layout is suspended.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.eventHelperUserControl1 = new CameraAssistantExtension.EventHelper.EventHelperUserControl();
            this.SuspendLayout();
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(729, 434);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.eventHelperUserControl1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Name = "EventHelperUserControlWrapper";
            this.Size = new System.Drawing.Size(729, 434);
            this.ResumeLayout(false);
        }
    }
}
