/*
 * Device state that records the license plate error kind and API status; the flag passed to the
 * base is true only when errorType is None.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    using VideoOS.Platform;

    internal class LpDeviceState : DeviceState
    {
        #region Constructors


        public LpDeviceState(FQID device, LicensePlateDeviceErrorType errorType, ApiStatus apiStatus)
            : base (device, errorType == LicensePlateDeviceErrorType.None)
        {
            ErrorType = errorType;
            ApiStatus = apiStatus;
        }


        #endregion Constructors


        #region Properties


        public LicensePlateDeviceErrorType ErrorType { get; }
        public ApiStatus ApiStatus { get; }


        #endregion Properties
    }
}
