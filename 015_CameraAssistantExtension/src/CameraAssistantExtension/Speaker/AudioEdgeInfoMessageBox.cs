using System;
using System.Diagnostics;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.Speaker
{
    /// <summary>
    /// A message box that shows audio edge mode information and a link to the Optimizer manual.
    /// </summary>
    public partial class AudioEdgeInfoMessageBox : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioEdgeInfoMessageBox"/> class.
        /// </summary>
        public AudioEdgeInfoMessageBox()
        {
            InitializeComponent();

            // Caps the width so text wraps, while int.MaxValue lets the height grow with the text.
            MaximumSize = new System.Drawing.Size(400, int.MaxValue);
            MainLayoutPanel.MaximumSize = new System.Drawing.Size(440, int.MaxValue);

            // This must follow InitializeComponent, which sets placeholder markup.
            AudioEdgeInfoSmartLinkLabel.MarkupText = Resources.AudioEdgeInfo;
        }

        private void AudioEdgeInfoLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(_manualUrl);
            }
            catch (Exception ex)
            {
                // A failed browser launch is only tracked, so the dialog stays open.
                Tracker.Instance.TrackException(ex);
            }
        }

        readonly string _manualUrl = OptimizerUserGuide.GetOnlineGuideUrl(OptimizerUserGuide.SectionAudioManagerEdgeMode);
    }
}
