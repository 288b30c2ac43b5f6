using System;
using System.Diagnostics;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.Speaker
{
    /// <summary>
    /// A notification dialog to ask for whether the user would like to continue upgrade or cancel. Also 
    /// provides a link to the Optimizer manual.
    /// </summary>
    public partial class UpgradeMessageBox : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeMessageBox"/> class.
        /// </summary>
        public UpgradeMessageBox()
        {
            InitializeComponent();

            // Caps the width so text wraps, while int.MaxValue lets the height grow with the text.
            MaximumSize = new System.Drawing.Size(400, int.MaxValue);
            MainLayoutPanel.MaximumSize = new System.Drawing.Size(400, int.MaxValue);

            // The designer leaves MarkupText null, so the label's Text is reused as markup. This
            // must run after InitializeComponent.
            AudioEdgeInfoSmartLinkLabel.MarkupText = this.AudioEdgeInfoSmartLinkLabel.Text;
        }

        private void AudioEdgeInfoLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(_manualUrl);
            }
            catch (Exception ex)
            {
                // A failed launch is only tracked, never rethrown.
                Tracker.Instance.TrackException(ex);
            }
        }

        readonly string _manualUrl = OptimizerUserGuide.GetOnlineGuideUrl(OptimizerUserGuide.SectionAudioManagerEdgeMode);
    }
}
