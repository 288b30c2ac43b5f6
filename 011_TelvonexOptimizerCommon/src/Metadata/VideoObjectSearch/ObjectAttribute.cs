/*
 * Bit flags that select object attributes. Each member is a distinct power of two, so
 * ObjectType|Color is 1+4=5. The EnumMember text equals each name, and None is zero.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [Flags]
    public enum ObjectAttribute
    {
        [EnumMember(Value = "None")] None = 0,
        [EnumMember(Value = "ObjectType")] ObjectType = 1 << 0,
        [EnumMember(Value = "VehicleType")] VehicleType = 1 << 1,
        [EnumMember(Value = "Color")] Color = 1 << 2,
        [EnumMember(Value = "ClothingColor")] ClothingColor = 1 << 3
    }
}
