/*
 * Named colors for serialization. Each EnumMember text equals its member name, so the serialized
 * text matches the name. Unknown is zero, the default when no color is set.
 */
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    public enum KnownColor
    {
        [EnumMember(Value = "Unknown")] Unknown,
        [EnumMember(Value = "White")] White,
        [EnumMember(Value = "Black")] Black,
        [EnumMember(Value = "Gray")] Gray,
        [EnumMember(Value = "Red")] Red,
        [EnumMember(Value = "Blue")] Blue,
        [EnumMember(Value = "Green")] Green,
        [EnumMember(Value = "Yellow")] Yellow,
        [EnumMember(Value = "Beige")] Beige
    }
}
