using System.Runtime.Serialization;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// Whether a feature group is enabled on the device. A device that lists only enabled groups
    /// sends no status, which reads as Enabled.
    /// </summary>
    public enum FeatureStatus
    {
        [EnumMember(Value = "enabled")]
        Enabled,
        [EnumMember(Value = "disabled")]
        Disabled,
    }
}
