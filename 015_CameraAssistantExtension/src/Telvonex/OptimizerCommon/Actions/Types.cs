using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// DataContract allows this enum to be serialized with the data contract serializer; with it
    /// only the members marked EnumMember can be written.
    /// </summary>
    [DataContract]
    public enum ActionType
    {
        /// <summary>
        /// Unknown is the default value.
        /// </summary>
        [EnumMember] Unknown,
        [EnumMember] OnScreenControl,
        [EnumMember] PlayAudioClip,
        [EnumMember] Radar,
        [EnumMember] NdsCall,
        [EnumMember] CamDry,
        [EnumMember] AutoFocus,
        [EnumMember] StrobeSiren
    }

    public enum SirenMethod
    {
        Start,
        Stop
    }
}
