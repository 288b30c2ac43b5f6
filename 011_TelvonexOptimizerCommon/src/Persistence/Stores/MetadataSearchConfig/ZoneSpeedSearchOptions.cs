/*
 * Zone speed search options with three flags on by default, enabled at start only when the Smart
 * Client runs in offline mode.
 */
using System.Runtime.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig
{
    [DataContract]
    public class ZoneSpeedSearchOptions : SearchAgentOptions
    {
        public ZoneSpeedSearchOptions() : base(EnvironmentManager.Instance.SmartClientInOfflineMode) { }

        [DataMember]
        public bool MaxSpeed { get; set; } = true;

        [DataMember]
        public bool ObjectType { get; set; } = true;

        [DataMember]
        public bool ZoneName { get; set; } = true;
    }
}
