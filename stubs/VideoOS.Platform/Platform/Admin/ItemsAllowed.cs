// Stand-in for the VMS SDK (VideoOS.*): how many items a node may hold. See the README.
namespace VideoOS.Platform.Admin
{
    public enum ItemsAllowed
    {
        None,
        One,
        Many
    }
}
