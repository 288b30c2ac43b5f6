/*
 * Shows one device in the tree and takes its icon, text and tool tip from that device. The status,
 * disabled and update setters each store the value and then call UpdateIcon, which reads all three
 * overrides again. The node therefore always shows the latest combination, whatever order the
 * properties are set in. The text is the device name, and the tool tip adds the model when there
 * is one.
 */
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    /// <summary>
    /// Tree node for a device. The icon follows the device type and its state: disabled, not
    /// responding or OK; an available update shows the update icon instead.
    /// </summary>
    internal class DeviceTreeNode : BaseTreeNode
    {
        private DeviceStatus deviceStatus = DeviceStatus.Unknown;
        private bool isDeviceDisabled;
        private bool isUpdate;

        public DeviceTreeNode(Device device)
        {
            Device = device;
            // Sets the look at once: the status is Unknown, the device is not disabled and has no
            // update, so the node shows the plain image of its type.
            UpdateIcon();
        }

        public Device Device { get; }

        public DeviceStatus DeviceStatus
        {
            get => deviceStatus;
            set
            {
                // Every set redraws, even when the value is unchanged.
                deviceStatus = value;
                UpdateIcon();
            }
        }

        public bool IsDeviceDisabled
        {
            get => isDeviceDisabled;
            set
            {
                isDeviceDisabled = value;
                UpdateIcon();
            }
        }

        public bool IsUpdate
        {
            get => isUpdate;
            set
            {
                isUpdate = value;
                UpdateIcon();
            }
        }

        protected override int GetImageIndex()
        {
            // A pending update overrides both the type and the state.
            if (isUpdate)
            {
                return (int)TreeNodeImages.UpdateKey;
            }

            // The four images of a kind follow each other: plain, connected, disconnected, disabled.
            TreeNodeImages plain;
            switch (Device.DeviceType)
            {
                case DeviceType.Camera:
                    plain = TreeNodeImages.CameraKey;
                    break;
                case DeviceType.Speaker:
                    plain = TreeNodeImages.SpeakerKey;
                    break;
                case DeviceType.Radar:
                    plain = TreeNodeImages.RadarKey;
                    break;
                case DeviceType.Output:
                    plain = TreeNodeImages.OutputDeviceKey;
                    break;
                // Any type not listed uses the generic device images.
                default:
                    plain = TreeNodeImages.DeviceKey;
                    break;
            }

            // Disabled takes precedence over status: a disabled camera that reports OK still gets
            // CameraKey + 3.
            if (isDeviceDisabled)
            {
                return (int)plain + 3;
            }

            switch (deviceStatus)
            {
                // For example, a speaker that reports OK gets SpeakerKey + 1, and one that is not
                // responding gets SpeakerKey + 2.
                case DeviceStatus.OK:
                    return (int)plain + 1;
                case DeviceStatus.NotResponding:
                    return (int)plain + 2;
                // Unknown, the initial value, and any other status use the plain image.
                default:
                    return (int)plain;
            }
        }

        protected override string GetText()
        {
            return Device.Name;
        }

        protected override string GetToolTipText()
        {
            // When Model is null or empty the tool tip is just the name; otherwise it is the name
            // followed by the model in parentheses.
            return string.IsNullOrEmpty(Device.Model) ? Device.Name : Device.Name + " (" + Device.Model + ")";
        }
    }
}
