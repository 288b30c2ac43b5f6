namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Telvonex.OptimizerCommon.Util;

    using CameraAssistantExtension.Properties;

    /// <summary>
    /// Displayed when the user is not logged in to the cloud. Has a link to sign-in.
    /// </summary>
    /// <seealso cref="System.Windows.Forms.UserControl" />
    public partial class SignInPromptControl : UserControl
    {
        /// <summary>
        /// Link to the ADMX product page
        /// </summary>
        [Localizable(false)]
        private const string AdmxPage = "https://www.vendor.example/products/device-manager-extend";

        /// <summary>
        /// Initializes a new instance of the <see cref="SignInPromptControl" /> class.
        /// </summary>
        public SignInPromptControl()
        {
            this.InitializeComponent();
            // Resource markup replaces the designer's literal text, so the shown text follows the
            // localized resource.
            this.signInSmartLinkLabel.MarkupText = Resources.SignInSmartLinkLabelMarkupText;
        }

        /// <summary>
        /// Occurs when [on sign in requested].
        /// </summary>
        public event EventHandler OnSignInRequested;

        private void SignInSmartLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Exceptions from subscribers are tracked instead of escaping the click handler.
                this.OnSignInRequested?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void AdmxInfoSmartLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // First link "Learn more.." opens the ADMX product page
                if (this.admxInfoSmartLinkLabel.ClickedLinkIndex == 0)
                {
                    System.Diagnostics.Process.Start(AdmxPage);
                }
                else
                {
                    // Any link other than the first opens the user-guide section about ADMX.
                    OptimizerUserGuide.OpenOnlinePage(OptimizerUserGuide.SectionAboutAdmx);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
