// Stand-in for the VMS SDK (VideoOS.*): whether an item is a folder and of which sort. See the README.
namespace VideoOS.Platform
{
    public enum FolderType
    {
        No,
        SystemDefined,
        UserDefined
    }
}
