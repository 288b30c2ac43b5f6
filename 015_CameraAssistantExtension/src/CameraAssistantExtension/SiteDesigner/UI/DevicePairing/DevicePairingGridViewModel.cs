/*
 * Holds the grid's device rows, a sorted and grouped view of them, and a label counting paired
 * rows. InitDevicesToPairView replaces the row list, builds the view and calls UpdateIsValidState.
 * The grid's code-behind calls UpdateIsValidState again after each selection change.
 * UpdateIsValidState raises IsValidChanged, and listeners read IsValid, which is true as soon as
 * any row has a selected design device.
 */
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace CameraAssistantExtension.SiteDesigner.UI.DevicePairing
{
    internal class DevicePairingGridViewModel : INotifyPropertyChanged
    {
        private ICollectionView devicesToPairView;
        private string devicesPairedLabel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised without a null check, so a handler must be attached before UpdateIsValidState or
        /// InitDevicesToPairView runs; otherwise the call throws.
        /// </summary>
        public event EventHandler IsValidChanged;

        public List<DeviceToPairViewModel> DevicesToPair { get; private set; } = new List<DeviceToPairViewModel>();

        public DevicePairingGridViewModel()
        {
            // The label reads as zero of zero until rows are loaded.
            this.DevicesPairedLabel = string.Format(Resources.SiteDesignerPairedDevicesLabel, 0, 0);
        }

        /// <summary>
        /// A view of the devices to pair, sorted so that devices with same-model
        /// candidates come first and grouped by <see cref="DeviceToPairViewModel.Group"/>.
        /// </summary>
        public ICollectionView DevicesToPairView
        {
            get
            {
                return this.devicesToPairView;
            }

            private set
            {
                // A null assignment is ignored and the previous view stays in place.
                if (value != null)
                {
                    this.devicesToPairView = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DevicesToPairView)));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether at least one device
        /// has been paired with a Design Device.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.DevicesToPair.Any(dp => dp.SelectedSdDevice != null);
            }
        }

        public string DevicesPairedLabel
        {
            get
            {
                return this.devicesPairedLabel;
            }

            set
            {
                // A null assignment is ignored and no change is raised.
                if (value != null)
                {
                    this.devicesPairedLabel = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DevicesPairedLabel)));
                }
            }
        }

        /// <summary>
        /// Updates the IsValid property.
        /// </summary>
        public void UpdateIsValidState()
        {
            // Listeners are expected to read IsValid themselves; the event carries no state.
            this.IsValidChanged(this, EventArgs.Empty);

            if (DevicesToPair.Any())
            {
                // Update the string that indicates <x> of <y> matching devices found in site design
                int totalAmountOfDesignDevices = this.DevicesToPair.First().CandidateDevices.Count;
                int amountOfDevicesPaired = this.DevicesToPair.Where(
                    dp => dp.SelectedSdDevice != null).Count();
                this.DevicesPairedLabel = string.Format(Resources.SiteDesignerPairedDevicesLabel, amountOfDevicesPaired, totalAmountOfDesignDevices);
            }
        }

        public void InitDevicesToPairView(List<DeviceToPairViewModel> devicesToPair)
        {
            DevicesToPair = devicesToPair;

            var collectionViewSource = new CollectionViewSource
            {
                Source = DevicesToPair,
            };

            // The sorts are named by property strings, so renaming HasSameModelCandidates or Model
            // silently breaks them. Descending puts rows whose flag is true first.
            collectionViewSource.SortDescriptions.Add(new SortDescription("HasSameModelCandidates", ListSortDirection.Descending));
            collectionViewSource.SortDescriptions.Add(new SortDescription("Model", ListSortDirection.Ascending));
            // Grouping uses the Group text, which follows HasSameModelCandidates, so the groups
            // line up with the first sort key.
            collectionViewSource.View.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
            collectionViewSource.View.Refresh();

            DevicesToPairView = collectionViewSource.View;

            // Brings the label up to date for any rows that arrive already paired.
            this.UpdateIsValidState();
        }
    }
}
