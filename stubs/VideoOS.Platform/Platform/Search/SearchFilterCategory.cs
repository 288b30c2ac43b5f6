// Stand-in for the VMS SDK (VideoOS.*): the group of filters a search agent offers. See the README.
namespace VideoOS.Platform.Search
{
    public class SearchFilterCategory
    {
    }
}
