using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.UI
{
    /// <summary>
    /// The scale of a sector filter (e.g. 0 to 24 hours) and its step.
    /// </summary>
    public class SectorFilterConfiguration : FilterConfigurationBase
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double StepSize { get; set; }
    }
}
