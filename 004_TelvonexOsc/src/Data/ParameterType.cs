using System.Runtime.Serialization;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// The parameter types; each one's EnumMember value is the text the device sends in
    /// <see cref="Parameter.Type"/>.
    /// </summary>
    public enum ParameterType
    {
        [EnumMember(Value = "range")]
        Range,
        [EnumMember(Value = "multiOptions")]
        MultiOptions,
        [EnumMember(Value = "string")]
        String,
        [EnumMember(Value = "coordinate")]
        Coordinate,
        [EnumMember(Value = "toggleState")]
        ToggleState,
        [EnumMember(Value = "fixed")]
        Fixed,
        [EnumMember(Value = "context")]
        Context,
        [EnumMember(Value = "keyOnly")]
        KeyOnly,
    }
}
