// Stand-in for the VMS SDK (VideoOS.*): what the search does after a toolbar button ran. See the README.
namespace VideoOS.Platform.Search
{
    public enum ActivateResult
    {
        Default
    }
}
