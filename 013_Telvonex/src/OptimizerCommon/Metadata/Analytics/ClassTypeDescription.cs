/*
 * Maps each ClassType value to its display string from ResourcesCommon through an extension
 * method. Values with no case, such as numbers outside the enum's members, fall back to ToString.
 */
using Telvonex.OptimizerCommon.Metadata.Analytics;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    internal static class ClassTypeDescription
    {
        public static string AsDisplayString(this ClassType type)
        {
            switch (type)
            {
                case ClassType.None: return ResourcesCommon.ClassTypeNone;
                case ClassType.Animal: return ResourcesCommon.ClassTypeAnimal;
                case ClassType.Face: return ResourcesCommon.ClassTypeFace;
                case ClassType.Human: return ResourcesCommon.ClassTypeHuman;
                // Vehical falls through to Vehicle, so both give the same ClassTypeVehicle string.
                case ClassType.Vehical:
                case ClassType.Vehicle: return ResourcesCommon.ClassTypeVehicle;
                case ClassType.Other: return ResourcesCommon.ClassTypeOther;
                // For an undefined numeric value, ToString yields the number, so (ClassType)42
                // gives "42".
                default: return type.ToString();
            }
        }
    }
}
