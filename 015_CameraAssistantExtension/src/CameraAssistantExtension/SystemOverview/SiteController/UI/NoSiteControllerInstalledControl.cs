namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Telvonex.OptimizerCommon.SystemControl;

    using CameraAssistantExtension.Properties;

    /// <summary>
    /// A UI control shown to the user depending on whether the Site Controller
    /// is installed or not on the selected machine/server.
    /// </summary>
    public partial class NoSiteControllerInstalledControl : UserControl
    {
        /// <summary>
        /// Link to download the Site Controller
        /// </summary>
        [Localizable(false)]
        private const string SiteControllerDownloadUrl = "https://sc.mds.vendor.example/semantic/stable/EdgeHostSetup.exe";

        private readonly string placeHolderText;

        private Machine machine;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoSiteControllerInstalledControl" /> class.
        /// </summary>
        public NoSiteControllerInstalledControl()
        {
            this.InitializeComponent();

            // The designer markup is a format template for string.Format. It is captured once so
            // each UpdateMachineName formats from the template, not from already substituted text.
            this.placeHolderText = this.downloadSiteControllerSmartLinkLabel.MarkupText;

            // Until Machine is set, the generic recording-server text fills the placeholder.
            this.UpdateMachineName(Resources.RecordingServer);
        }

        internal Machine Machine
        {
            get => this.machine;

            set
            {
                this.machine = value;
                this.UpdateMachineName(this.machine.HostName);
            }
        }

        private void UpdateMachineName(string name)
        {
            this.downloadSiteControllerSmartLinkLabel.MarkupText = string.Format(this.placeHolderText, name);
        }

        private void DownloadSiteControllerSmartLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Tracker.Instance.TrackEvent("Download site controller");
                // Starts the download URL with the system's default handler. A failed launch is
                // tracked instead of escaping the click handler.
                System.Diagnostics.Process.Start(SiteControllerDownloadUrl);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
