// Stand-in for the VMS SDK (VideoOS.*): a filter whose value is one number between two bounds, edited in steps. See the README.
namespace VideoOS.Platform.Search.FilterConfigurations
{
    public class DoubleFilterConfiguration : FilterConfigurationBase
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double StepSize { get; set; }
    }
}
