/*
 * Code-behind for a WPF grid in which each row is a physical device and its combo box picks a
 * candidate design device to pair it with. The control creates its view model on first access and
 * makes it the DataContext, so the XAML bindings and these handlers share one instance. The combo
 * box handlers keep the candidates' IsSelected flags and each row's SelectedSdDevice consistent,
 * then call UpdateIsValidState so the paired-count label and IsValidChanged follow. Each handler
 * catches exceptions and reports them to the tracker rather than letting them reach the UI.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telvonex.OptimizerCommon.Util;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;

namespace CameraAssistantExtension.SiteDesigner.UI.DevicePairing
{
    /// <summary>
    /// Interaction logic for DevicePairingGrid.xaml
    /// </summary>
    internal partial class DevicePairingGrid
    {
        /// <summary>
        /// Backing field for ViewModel, null until the getter first runs.
        /// </summary>
        private DevicePairingGridViewModel model;

        public DevicePairingGrid()
        {
            this.InitializeComponent();
            // Reading ViewModel here creates the model, which also keeps the model field non-null
            // for the handlers below.
            this.DataContext = this.ViewModel;
        }

        public DevicePairingGridViewModel ViewModel
        {
            get
            {
                if (this.model == null)
                {
                    this.model = new DevicePairingGridViewModel();
                }

                return this.model;
            }
        }

        /// <summary>
        /// Runs when a row's combo box picks a candidate. It marks the new candidate selected and
        /// removes that same design device from any other row. It then unmarks the candidate it
        /// replaced and refreshes the valid state. Example: if row A picks design device X while
        /// row B already holds X, row B's SelectedSdDevice becomes null.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var comboBox = e.Source as ComboBox;
                if (comboBox?.DataContext is DeviceToPairViewModel deviceToPair)
                {
                    if (e?.AddedItems?.Count > 0 && e.AddedItems[0] is CandidateDevice candidate)
                    {
                        // Mark the candidate as selected
                        candidate.IsSelected = true;

                        // Ensure that only one device can be paired with one design device
                        foreach (var device in this.ViewModel.DevicesToPair)
                        {
                            // Rows are told apart by SerialNumber and candidates by Device.Id, so
                            // a row holding a different CandidateDevice object for the same design
                            // device is still cleared.
                            if (device.SerialNumber != deviceToPair.SerialNumber && device.SelectedSdDevice?.Device.Id == candidate.Device.Id)
                            {
                                // We can only have a single device selected for each candidate
                                device.SelectedSdDevice = null;
                            }
                        }

                        // RemovedItems holds this combo box's previous selection, which no longer
                        // belongs to this row.
                        if (e?.RemovedItems?.Count > 0 && e.RemovedItems[0] is CandidateDevice removedDevice)
                        {
                            removedDevice.IsSelected = false;
                        }
                    }

                    // Called even when nothing was added, for example when the selection is
                    // cleared, so the count and validity still update.
                    this.model.UpdateIsValidState();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            try
            {
                // Refresh re-runs the candidate filter and sort, which depend on IsSelected flags
                // that other rows may have changed since this list was last shown.
                if (sender is ComboBox comboBox && comboBox.DataContext is DeviceToPairViewModel viewModel)
                {
                    // Refresh the view when the dropdown opens to ensure we have the latest state
                    viewModel.CandidateView.Refresh();
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// The button names compared below are control identifiers, not user-visible text.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private void ComboBoxButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Click bubbles up to the combo box, so OriginalSource is the button inside its
                // template and Source is the combo box itself.
                if (e.OriginalSource is Button button)
                {
                    if (button.Name == "ComboBoxButton" && e.Source is ComboBox comboBox)
                    {
                        var viewModel = comboBox.DataContext as DeviceToPairViewModel;
                        // Toggling ShowAllDevices does not refresh the view by itself, and the
                        // filter reads that flag, so the explicit Refresh is needed.
                        viewModel.ShowAllDevices = !viewModel.ShowAllDevices;
                        viewModel.CandidateView.Refresh();
                    }
                    else if (button.Name == "ClearSelectedItemButton")
                    {
                        // The clear button's DataContext is the row it sits in.
                        if (button.DataContext is DeviceToPairViewModel pairViewModel)
                        {
                            if (pairViewModel.SelectedSdDevice != null)
                            {
                                // The candidate is unmarked before the reference is dropped,
                                // because after the assignment it can no longer be reached from
                                // this row.
                                pairViewModel.SelectedSdDevice.IsSelected = false;
                                pairViewModel.SelectedSdDevice = null;
                                model.UpdateIsValidState();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
