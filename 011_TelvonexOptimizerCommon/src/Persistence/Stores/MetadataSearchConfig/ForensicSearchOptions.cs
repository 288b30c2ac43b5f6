/*
 * Holds one on/off switch for each forensic search filter, marked for data contract serialization.
 * Each switch is true on a new instance.
 */
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig
{
    /// <summary>
    /// Agent options for forensic search. Each flag below (a filter the agent offers) defaults to true
    /// for new instances.
    /// </summary>
    [DataContract]
    public class ForensicSearchOptions : SearchAgentOptions
    {
        /// <summary>
        /// Passes true to the SearchAgentOptions constructor.
        /// </summary>
        public ForensicSearchOptions() : base(true) { }

        /// <summary>
        /// These initializers run only when a constructor runs.
        /// </summary>
        [DataMember]
        public bool Region { get; set; } = true;

        [DataMember]
        public bool Direction { get; set; } = true;

        [DataMember]
        public bool ObjectType { get; set; } = true;

        [DataMember]
        public bool Speed { get; set; } = true;

        [DataMember]
        public bool LicensePlate { get; set; } = true;

        [DataMember]
        public bool VehicleColor { get; set; } = true;

        [DataMember]
        public bool UpperBodyClothingColor { get; set; } = true;

        [DataMember]
        public bool LowerBodyClothingColor { get; set; } = true;

        [DataMember]
        public bool TimeOfDay { get; set; } = true;

        [DataMember]
        public bool MinimumSceneTime { get; set; } = true;

        [DataMember]
        public bool SwayingObjectAmount { get; set; } = true;
    }
}
