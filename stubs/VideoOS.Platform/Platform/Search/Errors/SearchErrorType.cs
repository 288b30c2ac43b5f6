// Stand-in for the VMS SDK (VideoOS.*): how serious a search error is. See the README.
namespace VideoOS.Platform.Search.Errors
{
    public enum SearchErrorType
    {
        Error,
        Warning
    }
}
