// Stand-in for the VMS SDK (VideoOS.*): the order the Smart Client wants the results in. See the README.
namespace VideoOS.Platform.Search
{
    public enum SearchSortOrder
    {
        TimeDescending,
        TimeAscending,
        RelevanceDescending,
        RelevanceAscending
    }
}
