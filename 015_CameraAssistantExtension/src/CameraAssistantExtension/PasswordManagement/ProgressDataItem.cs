/*
 * One row of the password reset list. Device data and driver are fixed at construction; User,
 * IsSelected, ProgressStatus and Error have setters that raise PropertyChanged so bound views
 * refresh. DeviceListManager creates the items and updates these properties during a reset run.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Network;

namespace CameraAssistantExtension.PasswordManagement
{
    class ProgressDataItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Telvonex.OptimizerCommon.Util.Device Device { get; }
        public string Info { get; }
        /// <summary>
        /// Reads through to the device, so a later change to Device.Name shows here without a
        /// change notice.
        /// </summary>
        public string Name { get => Device.Name; }
        public bool IsSupported { get; }
        public IDeviceDriver CommunicationDeviceDriver { get; }

        private string user;
        public string User
        {
            get => user;
            set
            {
                user = value;
                // Raised on every set, even when the value is unchanged.
                NotifyPropertyChanged();
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// New items start Uninitialized with NoError.
        /// </summary>
        private ProgressStatus status = ProgressStatus.Uninitialized;
        public ProgressStatus ProgressStatus
        {
            get => status;
            set
            {
                status = value;
                NotifyPropertyChanged();
            }
        }

        private ErrorType error = ErrorType.NoError;
        public ErrorType Error
        {
            get => error;
            set
            {
                error = value;
                NotifyPropertyChanged();
            }
        }

        public ProgressDataItem(Device device, string info, bool isSupported, bool isSelected, IDeviceDriver communicationDeviceDriver = null)
        {
            // A null device throws NullReferenceException rather than ArgumentNullException.
            Device = device ?? throw new NullReferenceException("Parameter device is null");
            Info = info;
            CommunicationDeviceDriver = communicationDeviceDriver;
            IsSupported = isSupported;
            // Backing fields are set directly, so construction raises no PropertyChanged.
            this.isSelected = isSelected;
            // User starts as the device's current user name and is replaced with the shared
            // account name after a successful reset.
            this.user = device.UserName;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, e.g. "ProgressStatus".
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
