using System.Runtime.Serialization;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// How a fixed parameter's value is written into the JSON template: String quoted, the others
    /// as they are.
    /// </summary>
    public enum JsonVariableFormat
    {
        [EnumMember(Value = "string")]
        String,
        [EnumMember(Value = "integer")]
        Integer,
        [EnumMember(Value = "fraction")]
        Fraction,
        [EnumMember(Value = "exponent")]
        Exponent,
        [EnumMember(Value = "boolean")]
        Boolean,
        [EnumMember(Value = "null")]
        Null,
    }
}
