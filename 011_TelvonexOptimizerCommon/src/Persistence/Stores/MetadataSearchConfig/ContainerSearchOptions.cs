using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig
{
    /// <summary>
    /// Agent options for container search. Each flag below (a filter the agent offers) defaults to true
    /// for new instances.
    /// </summary>
    [DataContract]
    public class ContainerSearchOptions : SearchAgentOptions
    {
        public ContainerSearchOptions() : base(true) { }

        [DataMember]
        public bool ContainerCode { get; set; } = true;

        [DataMember]
        public bool ContainerOwner { get; set; } = true;

        [DataMember]
        public bool ContainerOwnerCode { get; set; } = true;

        [DataMember]
        public bool ContainerSize { get; set; } = true;

        [DataMember]
        public bool ContainerSizeCode { get; set; } = true;

        [DataMember]
        public bool ContainerOrigin { get; set; } = true;

        [DataMember]
        public bool ContainerValidation { get; set; } = true;
    }
}
