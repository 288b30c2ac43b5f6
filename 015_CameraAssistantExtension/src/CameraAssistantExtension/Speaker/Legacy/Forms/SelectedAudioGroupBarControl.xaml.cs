namespace CameraAssistantExtension.Speaker.Legacy.Forms
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;

    /// <summary>
    /// The bar above a selected speaker or folder: its name and a volume slider (0-100) with the
    /// value as text. OnVolumeChanged is raised when the user lets go of the slider or leaves the
    /// text box, not while dragging.
    /// </summary>
    public partial class SelectedAudioGroupBarControl : UserControl
    {
        public SelectedAudioGroupBarControl()
        {
            this.InitializeComponent();
        }

        public event EventHandler OnVolumeChanged;

        public void Initialize(AudioGroup audioGroupIn, int volume)
        {
            this.SelectedAudioGroupLabel.Text = audioGroupIn.Name;
            this.VolumeSlider.Value = volume;
        }

        private void VolumeSlider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            OnVolumeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void VolumeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            OnVolumeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
