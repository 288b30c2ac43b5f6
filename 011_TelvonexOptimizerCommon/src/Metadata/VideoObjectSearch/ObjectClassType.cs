/*
 * Object class names, serialized by EnumMember text that matches each member name. Broad classes
 * such as Vehicle sit beside specific ones such as Car and Bus in one flat list, so the values
 * form no hierarchy. Unknown is zero.
 */
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    public enum ObjectClassType
    {
        [EnumMember(Value = "Unknown")] Unknown,
        [EnumMember(Value = "Human")] Human,
        [EnumMember(Value = "Vehicle")] Vehicle,
        [EnumMember(Value = "Bike")] Bike,
        [EnumMember(Value = "Bus")] Bus,
        [EnumMember(Value = "Car")] Car,
        [EnumMember(Value = "Truck")] Truck,
        [EnumMember(Value = "Other")] Other,
        [EnumMember(Value = "Animal")] Animal,
        [EnumMember(Value = "Face")] Face,
        [EnumMember(Value = "LicensePlate")] LicensePlate
    }
}
