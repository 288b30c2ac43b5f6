// Stand-in for the VMS SDK (VideoOS.*): which item tree Configuration.GetItems returns. See the README.
namespace VideoOS.Platform
{
    public enum ItemHierarchy
    {
        SystemDefined,
        UserDefined,
        Both
    }
}
