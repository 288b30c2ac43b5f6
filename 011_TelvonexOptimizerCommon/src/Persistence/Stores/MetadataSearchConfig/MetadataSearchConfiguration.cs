/*
 * Versioned data contract grouping the options for four metadata search types, each created with
 * its own defaults when a new configuration is built.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig
{
    [DataContract]
    public class MetadataSearchConfiguration
    {
        public MetadataSearchConfiguration() { }

        public static Version CurrentVersion { get; } = new Version(1, 0);

        /// <summary>
        /// New instances start at 1.0; stored ones keep the version they were saved with.
        /// </summary>
        [DataMember]
        public Version Version { get; private set; } = CurrentVersion;

        [DataMember]
        public ForensicSearchOptions ForensicSearchOptions { get; private set; } = new ForensicSearchOptions();

        [DataMember]
        public VehicleSearchOptions VehicleSearchOptions { get; private set; } = new VehicleSearchOptions();

        [DataMember]
        public ContainerSearchOptions ContainerSearchOptions { get; private set; } = new ContainerSearchOptions();

        [DataMember]
        public ZoneSpeedSearchOptions ZoneSpeedSearchOptions { get; private set; } = new ZoneSpeedSearchOptions();
    }
}
