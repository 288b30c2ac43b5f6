using System.Collections.Generic;
using System.Windows;
using CameraAssistantExtension.Speaker.Common.Config;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.Speaker.Client.Forms
{
    /// <summary>
    /// ElementHost control to load the winform in WPF UserControl.
    /// This class instantiate the Winform user control and load that in WPF User Control.
    /// </summary>
    public partial class SpeakerSidePanelPluginWpfUserControlHost : SidePanelWpfUserControl
    {
        public SpeakerSidePanelPluginWpfUserControlHost(List<AudioGroup> speakerList)
        {
            InitializeComponent();

            var speakerSidePanelPluginUserControl = new SpeakerSidePanelPluginUserControl();
            // The child must be attached before the visibility switch below, since the host starts
            // collapsed in XAML.
            WinFormsHost.Child = speakerSidePanelPluginUserControl;
            // Both the WPF host and the hosted WinForms control are registered so each follows the
            // client theme.
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            ClientControl.Instance.RegisterUIControlForAutoTheming(speakerSidePanelPluginUserControl);

            // The audio list is applied only when the DPI check passes; otherwise the control
            // stays hidden with speakerList unused and only the error text is shown.
            if (speakerSidePanelPluginUserControl.IsCorrectDpi)
            {
                speakerSidePanelPluginUserControl.SetAudioConfiguration(speakerList);
                WinFormsHost.Visibility = Visibility.Visible;
            }
            else
            {
                DpiErrorLabel.Visibility = Visibility.Visible;
            }
        }
    }
}
