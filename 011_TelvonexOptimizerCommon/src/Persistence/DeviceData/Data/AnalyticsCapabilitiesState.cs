namespace Telvonex.OptimizerCommon.Persistence.DeviceData.Data
{
    /// <summary>
    /// What analytics a device can deliver (All) and what of it is turned on (Enabled).
    /// </summary>
    public class AnalyticsCapabilitiesState
    {
        public AnalyticsCapabilitiesState()
        {
        }

        public AnalyticsCapabilitiesState(AnalyticsCapabilities all, AnalyticsCapabilities enabled)
        {
            All = all;
            Enabled = enabled;
        }

        public AnalyticsCapabilities All { get; set; }

        public AnalyticsCapabilities Enabled { get; set; }
    }
}
