/*
 * Modal WPF dialog for picking an audio management mode. The constructor wraps the preselected
 * mode in a selection view model and binds it as the DataContext. The confirm button closes the
 * window with a true result, and the caller then reads SelectedMode from that same view model.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.UI.Wpf;
using CameraAssistantExtension.Speaker.Common.Base.ViewModels;
using System;
using System.Windows;

namespace CameraAssistantExtension.Speaker.Common.Base
{
    /// <summary>
    /// Interaction logic for AudioManagementModeSelectionWindow.xaml
    /// </summary>
    internal partial class AudioManagementModeSelectionWindow : Window
    {
        private readonly AudioManagementModeSelectionVM viewModel;

        public AudioManagementModeSelectionWindow(AudioManagementMode selectedMode = Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig.AudioManagementMode.Legacy)
        {
            InitializeComponent();
            this.Icon = ImageHelper.ToImageSource(Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16);
            // The chained assignment puts one instance in both the field and DataContext, so
            // SelectedMode sees whatever the bindings changed.
            DataContext = viewModel = new AudioManagementModeSelectionVM(selectedMode);
        }

        /// <summary>
        /// Specifies the Audio management mode
        /// </summary>
        public AudioManagementMode SelectedMode => viewModel.SelectedMode.Mode;

        private void SwitchModeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Throws if the window was not opened with ShowDialog; the catch reports it.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Switch Mode Confirm");
            }
        }
    }
}
