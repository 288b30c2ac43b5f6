using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig
{
    /// <summary>
    /// Agent options for vehicle (license plate) search. Each flag below (a filter the agent offers) defaults to true
    /// for new instances.
    /// </summary>
    [DataContract]
    public class VehicleSearchOptions : SearchAgentOptions
    {
        public VehicleSearchOptions() : base(true) { }

        [DataMember]
        public bool LicensePlate { get; set; } = true;

        [DataMember]
        public bool Country { get; set; } = true;

        [DataMember]
        public bool RegionOfOrigin { get; set; } = true;

        [DataMember]
        public bool VehicleType { get; set; } = true;

        [DataMember]
        public bool Color { get; set; } = true;

        [DataMember]
        public bool Brand { get; set; } = true;

        [DataMember]
        public bool Model { get; set; } = true;

        [DataMember]
        public bool Direction { get; set; } = true;
    }
}
