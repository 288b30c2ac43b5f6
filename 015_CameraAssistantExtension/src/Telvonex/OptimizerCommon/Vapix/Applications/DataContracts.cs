/*
 * Enums for an application's license status and run status. EnumMember values give the text each
 * member is read from or written as by serializers that honour that attribute. The explicit
 * numbers fix the underlying values, so members must not be renumbered.
 */
namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    public enum LicenseStatus
    {
        [System.Runtime.Serialization.EnumMember(Value = "Valid")]
        Valid = 0,
        [System.Runtime.Serialization.EnumMember(Value = "Invalid")]
        Invalid = 1,
        [System.Runtime.Serialization.EnumMember(Value = "Missing")]
        Missing = 2,
        [System.Runtime.Serialization.EnumMember(Value = "Custom")]
        Custom = 3,
        [System.Runtime.Serialization.EnumMember(Value = "None")]
        None   = 4
    }

    public enum Status
    {
        [System.Runtime.Serialization.EnumMember(Value = "Running")]
        Running = 0,
        [System.Runtime.Serialization.EnumMember(Value = "Stopped")]
        Stopped = 1,
        [System.Runtime.Serialization.EnumMember(Value = "Idle")]
        Idle = 2
    }
}
