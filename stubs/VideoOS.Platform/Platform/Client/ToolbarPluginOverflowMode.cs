// Stand-in for the VMS SDK (VideoOS.*): whether a toolbar plug-in shows in the overflow menu. See the README.
namespace VideoOS.Platform.Client
{
    public enum ToolbarPluginOverflowMode
    {
        Never,
        AsNeeded,
        AlwaysInOverflow,
        Hidden
    }
}
