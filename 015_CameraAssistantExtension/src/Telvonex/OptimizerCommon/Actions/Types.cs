using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// DataContract allows this enum to be serialized with the data contract serializer.
    /// </summary>
    [DataContract]
    public enum ActionType
    {
        /// <summary>
        /// Unknown is the default value.
        /// </summary>
        Unknown,
        OnScreenControl,
        PlayAudioClip,
        Radar,
        NdsCall,
        CamDry,
        AutoFocus,
        StrobeSiren
    }

    internal enum SirenMethod
    {
        Start,
        Stop
    }
}
