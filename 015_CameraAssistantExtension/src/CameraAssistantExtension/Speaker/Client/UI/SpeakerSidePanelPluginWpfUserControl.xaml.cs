/*
 * Hosts a speaker side panel whose view model is built from the given audio targets and camera.
 */
using System.Collections.Generic;
using System.Windows;
using CameraAssistantExtension.Speaker.Client.VM;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.ConfigurationItems;


namespace CameraAssistantExtension.Speaker.Client.UI
{
    using Telvonex.OptimizerCommon.Services.SpeakerManager;

    /// <summary>
    /// Interaction logic for SpeakerSidePanelPluginWpfUserControl.xaml
    /// </summary>
    public partial class SpeakerSidePanelPluginWpfUserControl
    {
        /// <inheritdoc />
        public SpeakerSidePanelPluginWpfUserControl(List<IAudioTarget> audioTargets, FQID cameraFqid)
        {
            InitializeComponent();
            // The same view model instance is both the XAML binding source and the public VM
            // property, so outside code and bindings share its state.
            DataContext = VM = new SpeakerSidePanelVM(audioTargets, cameraFqid);
        }

        public SpeakerSidePanelVM VM { get; }
    }
}
