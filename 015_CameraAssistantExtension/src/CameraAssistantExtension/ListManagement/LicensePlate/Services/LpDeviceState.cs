/*
 * Device state for license plate handling that keeps the error type and API status; the base
 * receives true only when the error type is None.
 */
using VideoOS.Platform;

namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    internal class LpDeviceState : DeviceState
    {
        #region Properties

        public LicensePlateDeviceErrorType ErrorType { get; }
        public ApiStatus ApiStatus { get; }

        #endregion Properties

        #region Constructors

        public LpDeviceState(FQID device, LicensePlateDeviceErrorType errorType, ApiStatus apiStatus) : base(device,
            errorType == LicensePlateDeviceErrorType.None)
        {
            ErrorType = errorType;
            ApiStatus = apiStatus;
        }

        #endregion Constructors
    }
}
