/*
 * Bit flags for the analytics features a device offers. Each member is its own bit, so for example
 * ObjectTypes|Speed is 4+64=68; None is zero.
 */
using System;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData.Data
{
    [Flags]
    public enum AnalyticsCapabilities
    {
        None = 0,
        Unknown = 1 << 0,
        ObjectShape = 1 << 1,
        ObjectTypes = 1 << 2,
        VehicleTypes = 1 << 3,
        VehicleColors = 1 << 4,
        ClothingColors = 1 << 5,
        Speed = 1 << 6,
        LicensePlateInfo = 1 << 7
    }
}
