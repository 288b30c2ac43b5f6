/*
 * Lets the user pick one audio target in a modal dialog whose view model is created once and
 * exposed through VM. The caller fills the list through VM, calls ShowDialog and reads
 * VM.SelectedAudioTarget when the result is true. Enter on a list item or a double-click sets
 * DialogResult, which closes the dialog. The close button hides it instead, which ends ShowDialog
 * without a true result.
 */
using Telvonex.ApplicationTracking;
using CameraAssistantExtension.Speaker.Client.VM;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraAssistantExtension.Speaker.Client.UI
{
    internal partial class SidePanelAdvancedPickerWindow
    {
        private readonly SidePanelAdvancedPickerVM viewModel;
        public SidePanelAdvancedPickerVM VM => viewModel;

        public SidePanelAdvancedPickerWindow()
        {
            InitializeComponent();

            DataContext = viewModel = new SidePanelAdvancedPickerVM();
        }

        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Hiding ends a modal ShowDialog, and the caller's GetValueOrDefault reads the
                // missing result as false.
                if (IsActive)
                {
                    Hide();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void AudioTargetSelected()
        {
            try
            {
                // True only when something is selected; assigning false still closes the dialog,
                // so an empty confirmation acts like a cancel. Outside ShowDialog the assignment
                // throws and is tracked.
                DialogResult = VM != null && VM.SelectedAudioTarget != null;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Audio Target Selected");
            }
        }

        private void ListBoxItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                AudioTargetSelected();
            }
        }

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AudioTargetSelected();
        }
    }
}
