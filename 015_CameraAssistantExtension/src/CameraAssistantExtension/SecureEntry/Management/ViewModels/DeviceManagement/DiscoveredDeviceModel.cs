/*
 * Wraps one discovered DeviceInfo as an observable list row with selected and added flags, so
 * bound views update when any of the three changes.
 */
using Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery;

using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    internal class DiscoveredDeviceModel : ObservableObject
    {
        private DeviceInfo deviceInfo;

        private bool isSelected;
        private bool isAdded;

        public DiscoveredDeviceModel(DeviceInfo deviceInfo)
        {
            DeviceInfo = deviceInfo;
        }

        public DeviceInfo DeviceInfo
        {
            get => deviceInfo;
            set
            {
                // Discovery replaces this in place when the same device Id is reported again. That
                // raises a DeviceInfo change instead of adding a new row, and the row keeps its
                // IsSelected state.
                SetProperty(ref deviceInfo, value);
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public bool IsAdded
        {
            get => isAdded;
            set => SetProperty(ref isAdded, value);
        }
    }
}
