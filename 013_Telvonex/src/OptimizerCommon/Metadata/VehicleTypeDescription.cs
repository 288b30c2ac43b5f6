/*
 * Maps each VehicleType to its display string from ResourcesCommon through an extension method.
 * Every defined member has a case.
 */
namespace Telvonex.OptimizerCommon.Metadata
{
    internal static class VehicleTypeDescription
    {
        public static string AsDisplayString(this VehicleType type)
        {
            switch (type)
            {
                case VehicleType.Unknown: return ResourcesCommon.VehicleTypeUnknown;
                case VehicleType.Bus: return ResourcesCommon.VehicleTypeBus;
                case VehicleType.Car: return ResourcesCommon.VehicleTypeCar;
                case VehicleType.Truck: return ResourcesCommon.VehicleTypeTruck;
                case VehicleType.Bicycle: return ResourcesCommon.VehicleTypeBicycle;
                case VehicleType.Motorcycle: return ResourcesCommon.VehicleTypeMotorcycle;
                case VehicleType.Bike: return ResourcesCommon.VehicleTypeBike;
                // Reached only for numbers outside the defined members; enum ToString then returns
                // the number, so (VehicleType)9 gives "9".
                default: return type.ToString();
            }
        }
    }

}
