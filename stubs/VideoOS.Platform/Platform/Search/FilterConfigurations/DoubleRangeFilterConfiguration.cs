// Stand-in for the VMS SDK (VideoOS.*): a filter whose value is a range between two bounds, edited in steps. See the README.
namespace VideoOS.Platform.Search.FilterConfigurations
{
    public class DoubleRangeFilterConfiguration : FilterConfigurationBase
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double StepSize { get; set; }
    }
}
