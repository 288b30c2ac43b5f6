namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Telvonex.OptimizerCommon.UI.Controls;

    public partial class NoSiteControllerInstalledControl
    {
        private FlowLayoutPanel flowLayoutPanel1;
        private SmartLinkLabel downloadSiteControllerSmartLinkLabel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NoSiteControllerInstalledControl));
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.downloadSiteControllerSmartLinkLabel = new SmartLinkLabel();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();

            // flowLayoutPanel1
            this.flowLayoutPanel1.Controls.Add(this.downloadSiteControllerSmartLinkLabel);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";

            // downloadSiteControllerSmartLinkLabel
            this.downloadSiteControllerSmartLinkLabel.ActiveLinkColor = Color.FromArgb(0, 130, 181);
            resources.ApplyResources(this.downloadSiteControllerSmartLinkLabel, "downloadSiteControllerSmartLinkLabel");
            this.flowLayoutPanel1.SetFlowBreak(this.downloadSiteControllerSmartLinkLabel, true);
            this.downloadSiteControllerSmartLinkLabel.ForeColor = SystemColors.ControlDarkDark;
            this.downloadSiteControllerSmartLinkLabel.LinkColor = Color.FromArgb(0, 157, 220);
            this.downloadSiteControllerSmartLinkLabel.MarkupText = resources.GetString("downloadSiteControllerSmartLinkLabel.MarkupText");
            this.downloadSiteControllerSmartLinkLabel.Name = "downloadSiteControllerSmartLinkLabel";
            this.downloadSiteControllerSmartLinkLabel.TabStop = true;
            this.downloadSiteControllerSmartLinkLabel.UseCompatibleTextRendering = true;
            this.downloadSiteControllerSmartLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.DownloadSiteControllerSmartLinkLabel_LinkClicked);

            // NoSiteControllerInstalledControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "NoSiteControllerInstalledControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
