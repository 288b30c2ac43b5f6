using CameraAssistantExtension.Speaker.Common;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.Speaker.Common.CameraAssociation
{
    /// <summary>
    /// Model that represents the UI of a device within a zone
    /// </summary>
    class AssociatedCameraModel : ObservableObject
    {

        /// <summary>
        /// Name is read from the configuration item once; a later rename appears only after the
        /// list is rebuilt.
        /// </summary>
        public AssociatedCameraModel(string name, string cameraId)
        {
            Name = name;
            CameraId = cameraId;
        }
        /// <summary>
        /// Specifies the name of the device
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Specifies the camera Id of the device
        /// </summary>
        public string CameraId { get; }

        /// <summary>
        /// Specifies if the device is selected
        /// </summary>
        public bool IsSelected { get; set; }

    }
}
