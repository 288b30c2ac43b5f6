/*
 * Enums for license plate list handling: device error kinds, request commands, list types, and
 * whether the API is unsupported, has an empty list or holds plates.
 */
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    enum LicensePlateDeviceErrorType
    {
        None,
        TooManyPlates,
        NoAcapFound,
        DriverError
    }

    enum AlpvRequestCommand
    {
        New,
        Upload,
        Save
    }

    enum LicensePlateListType
    {
        None,
        Allow,
        Block,
        Custom
    }

    enum ApiStatus
    {
        Unsupported,
        ListEmpty,
        HasPlates
    }
}
