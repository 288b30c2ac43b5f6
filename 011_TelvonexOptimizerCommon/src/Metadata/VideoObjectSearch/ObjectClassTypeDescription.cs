/*
 * Turns an ObjectClassType into display text from the shared resources; being an extension method,
 * it is called as type.AsDisplayString().
 */
namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    public static class ObjectClassTypeDescription
    {
        public static string AsDisplayString(this ObjectClassType type)
        {
            switch (type)
            {
                // Unknown shows the "none" text rather than a text of its own.
                case ObjectClassType.Unknown: return ResourcesCommon.ClassTypeNone;
                case ObjectClassType.Human: return ResourcesCommon.ClassTypeHuman;
                case ObjectClassType.Vehicle: return ResourcesCommon.ClassTypeVehicle;
                // Bike, Bus, Car and Truck take their text from the VehicleType resources, the
                // other classes from the ClassType ones.
                case ObjectClassType.Bike: return ResourcesCommon.VehicleTypeBike;
                case ObjectClassType.Bus: return ResourcesCommon.VehicleTypeBus;
                case ObjectClassType.Car: return ResourcesCommon.VehicleTypeCar;
                case ObjectClassType.Truck: return ResourcesCommon.VehicleTypeTruck;
                case ObjectClassType.Other: return ResourcesCommon.ClassTypeOther;
                case ObjectClassType.Animal: return ResourcesCommon.ClassTypeAnimal;
                case ObjectClassType.Face: return ResourcesCommon.ClassTypeFace;
                case ObjectClassType.LicensePlate: return ResourcesCommon.ClassTypeLicensePlate;
                // A value with no case shows its enum name, or its bare number when the enum has
                // no member for it.
                default: return type.ToString();
            }
        }
    }
}
