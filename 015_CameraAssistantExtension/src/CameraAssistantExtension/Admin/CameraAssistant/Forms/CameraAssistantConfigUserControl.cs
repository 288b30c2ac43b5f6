/*
 * Creates a camera assistant device browser through the factory, docks its control to fill this
 * one, and forwards install-state reads and writes to that browser. OnUserChange can be wired to
 * child events to re-raise them as ConfigurationChangedByUser with this control as sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using CameraAssistantExtension.DeviceBrowser;

namespace CameraAssistantExtension.Admin.CameraAssistant.Forms
{
    internal class CameraAssistantConfigUserControl : UserControl, IAcapInfoHandler
    {
        IAcapInfoHandler acapInfoHandler;
        #region Private fields

        private IContainer components = null;

        #endregion

        #region Constructor

        public CameraAssistantConfigUserControl()
        {
            InitializeComponent();

            IDeviceBrowserFactory factory = new DeviceBrowserFactory();
            var deviceBrowser = factory.Create(DeviceBrowserType.CameraAssistant);
            // Get and Set below both call through this reference, so they depend on the created
            // browser implementing IAcapInfoHandler.
            acapInfoHandler = deviceBrowser as IAcapInfoHandler;
            deviceBrowser.UserControl.Dock = DockStyle.Fill;

            this.Controls.Add(deviceBrowser.UserControl);
            // Logged each time the control is constructed, which happens on every detail view the
            // item manager generates.
            Tracker.Instance.TrackEvent("Loaded devices (ACA)");
        }

        #endregion

        #region Public events

        internal event EventHandler ConfigurationChangedByUser;

        #endregion

        #region Public methods

        public void OnUserChange(object sender, EventArgs e)
        {
            // The sender is replaced by this control, so handlers cannot see which child raised
            // the change.
            ConfigurationChangedByUser?.Invoke(this, new EventArgs());
        }
        #endregion

        #region IAcapInfoHandler implementation

        public IList<AcapInstallState> GetAcapInstallStates()
        {
            return acapInfoHandler.GetAcapInstallStates();
        }

        public void SetAcapInstallStates(IList<AcapInstallState> acapInstallStateList)
        {
            acapInfoHandler.SetAcapInstallStates(acapInstallStateList);
        }

        #endregion

        #region Disposing

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CameraAssistantConfigUserControl
            // 
            this.Name = "CameraAssistantConfigUserControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
