// Stand-in for the VMS SDK (VideoOS.*): whether an item has children. See the README.
namespace VideoOS.Platform
{
    public enum HasChildren
    {
        No,
        Yes,
        Unknown
    }
}
