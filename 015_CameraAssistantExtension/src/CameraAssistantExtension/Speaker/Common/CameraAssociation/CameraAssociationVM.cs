using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Common.CameraAssociation
{
    /// <summary>
    /// ViewModel that contains all the logic behind the camera association UI
    /// </summary>
    class CameraAssociationVM : ObservableObject
    {
        public CameraAssociationVM() { }

        public CameraAssociationVM(IEnumerable<string> associatedCamerasIds)
        {
            RefreshList(associatedCamerasIds);
        }

        /// <summary>
        /// Trigger the add request
        /// </summary>
        public event EventHandler<IEnumerable<Guid>> AddRequest;

        /// <summary>
        /// Trigger the delete request
        /// </summary>
        public event EventHandler<IEnumerable<Guid>> DeleteRequest;

        /// <summary>
        /// Specifies the add command used to add a camera to the zone
        /// </summary>
        public ICommand AddCommand => new RelayCommand(() =>
        {
            try
            {
                if (OpenCameraPickerDialog(out var camerasToAdd))
                {
                    // Handlers receive the camera ids and make the change themselves; this view
                    // model never edits AssociatedCameras directly.
                    AddRequest?.Invoke(this, camerasToAdd);
                }
            }
            catch (Exception exc)
            {
                Tracker.Instance.TrackException(exc, "Open camera picker dialog");
            }
        });

        /// <summary>
        /// Specifies the delete command used to delete a camera from the zone
        /// </summary>
        public ICommand DeleteCommand => new RelayCommand<IList<object>>((param) =>
        {
            try
            {
                // Select is lazy, so Guid.Parse runs when a DeleteRequest handler enumerates the
                // sequence, not inside this try block. A bad id throws in the handler and is never
                // tracked here.
                IEnumerable<Guid> camerasToRemove = param.Cast<AssociatedCameraModel>().Select(ac => Guid.Parse(ac.CameraId));
                DeleteRequest?.Invoke(this, camerasToRemove);
            }
            catch (Exception exc)
            {
                Tracker.Instance.TrackException(exc, "Delete associated cameras");
            }
        });

        /// <summary>
        /// Specifies the collection of associated cameras
        /// </summary>
        public RangedObservableCollection<AssociatedCameraModel> AssociatedCameras { get; } = new RangedObservableCollection<AssociatedCameraModel>();

        /// <summary>
        /// Refresh the list of camera within the zone
        /// </summary>
        public void RefreshList(IEnumerable<string> associatedCamerasIds)
        {
            // The list is cleared and filled again, never merged, so every refresh rebuilds all
            // entries.
            AssociatedCameras.Clear();
            AssociatedCameras.AddRange(GetAssociatedCameras(associatedCamerasIds));
        }

        /// <summary>
        /// Gets the cameras of the associated with the zone
        /// in a UI list
        /// </summary>
        /// <returns>List of cameras</returns>
        private IEnumerable<AssociatedCameraModel> GetAssociatedCameras(IEnumerable<string> associatedCamerasIds)
        {
            var associatedCameras = new List<AssociatedCameraModel>();

            foreach (var cameraId in associatedCamerasIds)
            {
                // Every id has to be a valid Guid string, or Parse throws out of RefreshList. Ids
                // that no longer resolve to a camera are skipped, so the list can be shorter than
                // the input.
                Item item = Configuration.Instance.GetItem(Guid.Parse(cameraId), Kind.Camera);
                if (item != null)
                {
                    associatedCameras.Add(new AssociatedCameraModel(item.Name, cameraId));
                }
            }
            return associatedCameras;
        }

        /// <summary>
        /// Opens the Camera Picker UI and gets the cameras
        /// selected on it if the dialog was successful
        /// </summary>
        /// <param name="camerasToAdd">Collection of Guid that represent camera to be added</param>
        private bool OpenCameraPickerDialog(out IEnumerable<Guid> camerasToAdd)
        {
            // Set before the dialog opens so the out value is an empty list, not null, when the
            // user cancels.
            camerasToAdd = new List<Guid>();
            DevicePickerForm dialog = new DevicePickerForm(Resources.SpeakerZoneAssociateCameras,
                                                    new List<Guid>() { Kind.Camera }, true, false, string.Empty, true)
            {
                StartPosition = System.Windows.Forms.FormStartPosition.CenterParent
            };
            bool dialogResult = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;

            if (dialogResult)
            {
                // Lazy projection over the dialog's selection; it is read only when AddRequest
                // handlers enumerate it.
                camerasToAdd = dialog.SelectedFqids.Select(sf => sf.ObjectId);
            }

            return dialogResult;
        }
    }
}
