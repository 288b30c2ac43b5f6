using System;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// Event arguments for device state change events
    /// </summary>
    public class DeviceStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="DeviceStateChangeEventArgs"/> class
        /// </summary>
        /// <param name="objectId">The device ID</param>
        /// <param name="status">The device status</param>
        /// <param name="isDisabled">Is Disabled</param>
        public DeviceStateChangeEventArgs(Guid objectId, DeviceStatus status, bool isDisabled)
        {
            // IsDisabled is carried separately from Status, so a disabled device can still report
            // its last known responding or not-responding status.
            ObjectId = objectId;
            Status = status;
            IsDisabled = isDisabled;
        }
        
        /// <summary>
        /// The device ID
        /// </summary>
        public Guid ObjectId { get; }

        /// <summary>
        /// The device status
        /// </summary>
        public DeviceStatus Status { get; }

        /// <summary>
        /// Indicates whether the device is currently disabled
        /// </summary>
        public bool IsDisabled { get; }
    }
}
