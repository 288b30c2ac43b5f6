// Stand-in for the VMS SDK (VideoOS.*): the base of what the Smart Client needs to edit a filter. See the README.
namespace VideoOS.Platform.Search.FilterConfigurations
{
    public abstract class FilterConfigurationBase
    {
    }
}
