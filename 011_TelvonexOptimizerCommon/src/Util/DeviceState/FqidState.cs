using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// The state of a device
    /// </summary>
    public class FqidState
    {
        #region Public

        /// <summary>
        /// The device FQID
        /// </summary>
        public FQID Fqid { get; }

        /// <summary>
        /// Current device status for the device
        /// </summary>
        public DeviceStatus DeviceStatus { get; }

        /// <summary>
        /// If the device is disabled or not according to underlying system
        /// </summary>
        public bool IsDisabled { get; }

        public FqidState(FQID fqid, DeviceStatus deviceStatus, bool isDisabled)
        {
            // No validation is done; callers pass non-null FQIDs only, because null entries are
            // filtered out first.
            Fqid = fqid;
            DeviceStatus = deviceStatus;
            IsDisabled = isDisabled;
        }

        #endregion
    }
}
