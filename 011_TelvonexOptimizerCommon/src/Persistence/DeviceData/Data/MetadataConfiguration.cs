namespace Telvonex.OptimizerCommon.Persistence.DeviceData.Data
{
    /// <summary>
    /// A camera's metadata set-up as last read from it: its analytics capabilities and whether it
    /// offers consolidated metadata and has it turned on.
    /// </summary>
    public class MetadataConfiguration
    {
        public AnalyticsCapabilitiesState Capabilities { get; set; } = new AnalyticsCapabilitiesState();

        public bool IsConsolidatedMetadataSupported { get; set; }

        public bool IsConsolidatedMetadataEnabled { get; set; }
    }
}
