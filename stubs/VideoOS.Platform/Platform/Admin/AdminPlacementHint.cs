// Stand-in for the VMS SDK (VideoOS.*): where the Management Client places a plug-in's nodes. See the README.
namespace VideoOS.Platform.Admin
{
    public enum AdminPlacementHint
    {
        Default,
        SideBar
    }
}
