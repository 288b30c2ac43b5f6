/*
 * Vehicle categories with explicit numbers, Unknown being the zero default.
 */
namespace Telvonex.OptimizerCommon.Metadata
{
    public enum VehicleType
    {
        Unknown = 0,
        Bus = 1,
        Car = 2,
        Truck = 3,
        Bicycle = 4,
        Motorcycle = 5,
        Bike = 6
    }
}
