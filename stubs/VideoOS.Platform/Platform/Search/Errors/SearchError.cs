// Stand-in for the VMS SDK (VideoOS.*): an error or warning a search shows in the Smart Client. See the README.
namespace VideoOS.Platform.Search.Errors
{
    public class SearchError
    {
        public SearchErrorType ErrorType { get; set; }
        public string Message { get; set; }
    }
}
