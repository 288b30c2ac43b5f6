/*
 * Holds one device's data as observable properties; each raises a change notification through
 * SetProperty when its value changes. ManagementOverlayVM.InitForm copies Id, DefaultViewEtag,
 * Name, User, Host and Port from it into the edit form. No password is held here, so editing asks
 * for it again.
 */
using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    class SecureEntryDeviceModel : ObservableObject
    {
        string name;
        string user;
        string serialNumber;
        string host;
        /// <summary>
        /// Starts at the same default port that the edit form uses for a new device.
        /// </summary>
        int port = DeviceManagementDefinitions.DefaultPort;
        string model;
        string firmware;
        bool isOnline;        
        string id;
        /// <summary>
        /// Carried into the edit form and sent as the ETag of the update call.
        /// </summary>
        string defaultViewEtag;
        bool isSelected;
        SecureEntryDeviceStates deviceState;

        public SecureEntryDeviceModel()
        {
        }

        public string Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        public string DefaultViewEtag
        {
            get => defaultViewEtag;
            set => SetProperty(ref defaultViewEtag, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string User
        {
            get => user;
            set => SetProperty(ref user, value);
        }

        public string SerialNumber
        {
            get => serialNumber;
            set => SetProperty(ref serialNumber, value);
        }

        public string Host
        {
            get => host;
            set => SetProperty(ref host, value);
        }

        public int Port
        {
            get => port;
            set => SetProperty(ref port, value);
        }

        public string Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        public string Firmware
        {
            get => firmware;
            set => SetProperty(ref firmware, value);
        }

        public bool IsOnline
        {
            get => isOnline;
            set => SetProperty(ref isOnline, value);
        }

        /// <summary>
        /// Selection state lives on the model itself and is not read by the edit form.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public SecureEntryDeviceStates DeviceState
        {
            get => deviceState;
            set => SetProperty(ref deviceState, value);
        }
    }
}
