/*
 * Represents one physical device row in the pairing grid, with its candidate design devices and
 * the candidate chosen for pairing. CandidateView is a lazily built, filtered, sorted and grouped
 * view over the candidates. Its filter always keeps the current selection, keeps every candidate
 * when ShowAllDevices is set, and otherwise keeps only candidates whose short model matches this
 * device. HasSameModelCandidates drives the Group text that DevicePairingGridViewModel sorts and
 * groups rows by. Changing the selection refreshes the candidate view and notifies IsPaired.
 */
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SiteDesigner.UI.DevicePairing
{
    internal class DeviceToPairViewModel : ObservableObject
    {
        private ICollectionView candidateView;
        private CandidateDevice selectedDevice;
        private bool hasSameModelCandidates;
        private bool showAllDevices;

        /// <summary>
        /// Serial number and model are copied from the device once; later changes to the device are
        /// not reflected here.
        /// </summary>
        public DeviceToPairViewModel(Device deviceItem, List<CandidateDevice> candidateDevices = null)
        {
            this.Device = deviceItem;
            this.CandidateDevices = candidateDevices;

            this.SerialNumber = deviceItem.SerialNumber;
            this.Model = deviceItem.Model;
        }

        public bool IsPaired
        {
            get
            {
                return this.SelectedSdDevice != null;
            }
        }

        public Device Device { get; }

        public string SerialNumber { get; }

        public string Model { get; }

        /// <summary>
        /// Gets or sets the Site Designer device selected for pairing.
        /// </summary>
        public CandidateDevice SelectedSdDevice
        {
            get
            {
                return this.selectedDevice;
            }

            set
            {
                // The comparison is by reference, so assigning the current candidate again causes
                // no refresh or notification.
                if (value != this.selectedDevice)
                {
                    this.selectedDevice = value;
                    // Refresh re-applies the filter. The new choice stays visible even if it is
                    // another model, while the replaced one drops out unless it matches or
                    // ShowAllDevices is set.
                    this.CandidateView.Refresh();

                    OnPropertyChanged(nameof(SelectedSdDevice));
                    // IsPaired is derived from the selection, so it needs its own notification.
                    OnPropertyChanged(nameof(IsPaired));
                }
            }
        }

        public List<CandidateDevice> CandidateDevices { get; }

        public ICollectionView CandidateView
        {
            get
            {
                if (this.candidateView == null)
                {
                    // The view is built once, on first read, over whatever CandidateDevices held
                    // at construction.
                    var collectionViewSource = new CollectionViewSource
                    {
                        Source = this.CandidateDevices,
                        IsLiveSortingRequested = true,
                    };

                    // Sorting IsSelected ascending puts unselected candidates (false) before
                    // selected ones, then orders by Name. Both properties are named by strings.
                    collectionViewSource.SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Ascending));
                    collectionViewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

                    this.candidateView = collectionViewSource.View;
                    // The filter is assigned after the view exists, so every later Refresh runs
                    // IsCandidateDeviceMatch on each candidate.
                    this.candidateView.Filter = this.IsCandidateDeviceMatch;
                    this.candidateView.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
                }

                return this.candidateView;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not all devices shall be
        /// included when searching for matching design devices. If false, filter on
        /// same model.
        /// </summary>
        public bool ShowAllDevices
        {
            get
            {
                return this.showAllDevices;
            }

            set
            {
                // SetProperty raises the change only when the value differs.
                if (this.showAllDevices != value)
                {
                    this.SetProperty(ref this.showAllDevices, value);
                }

                // The label notification is raised on every assignment, even when the value is
                // unchanged.
                this.OnPropertyChanged(nameof(ShowAllDevicesLabel));
            }
        }

        public string ShowAllDevicesLabel
        {
            get
            {
                // The label offers the opposite mode: while all models are shown, it offers
                // returning to the same model.
                return this.ShowAllDevices ? Resources.SiteDesignerShowSameModel : Resources.SiteDesignerShowAllModels;
            }
        }

        public bool HasSameModelCandidates
        {
            get
            {
                return this.hasSameModelCandidates;
            }

            set
            {
                // Group is derived from this flag, so it is notified too; the parent view is not
                // re-sorted here.
                this.SetProperty(ref this.hasSameModelCandidates, value);
                OnPropertyChanged(nameof(Group));
            }
        }

        public string Group
        {
            get
            {
                return this.HasSameModelCandidates ? Resources.SiteDesignerFoundMatchingModels : Resources.SiteDesignerFoundNoMatchingModels;
            }
        }

        // Labels
        public string HasSameModelCandidatesLabel
        {
            get
            {
                // Returns the same resource text whatever the flag's value.
                return Resources.SiteDesignerNoMatchingModelsFound;
            }
        }

        public string CandidateSelectionPlaceholderText
        {
            get
            {
                return Resources.SiteDesignerSelectDeviceToPair;
            }
        }

        /// <summary>
        /// Method used by the <see cref="CandidateView"/> to match
        /// if a device is displayed in the filtered candidate list.
        /// </summary>
        public bool IsCandidateDeviceMatch(object item)
        {
            var match = false;
            var device = item as CandidateDevice;

            if (device != null)
            {
                // The selection check comes first, so the chosen candidate is shown even in
                // same-model mode. The model comparison runs only when neither earlier condition
                // holds.
                match = device == this.selectedDevice ||
                    this.ShowAllDevices ||
                    DevicePairingHelper.IsSameModel(this, device.Device);
            }

            return match;
        }
    }
}
