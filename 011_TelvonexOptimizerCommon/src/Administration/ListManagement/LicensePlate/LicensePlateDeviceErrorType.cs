/*
 * Error kind for a device; None is zero, so an unset value means no error.
 */
namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    public enum LicensePlateDeviceErrorType
    {
        None,
        TooManyPlates,
        NoAcapFound,
        DriverError
    }
}
