// Stand-in for the VMS SDK (VideoOS.*): where the Management Client places an item node. See the README.
namespace VideoOS.Platform.Admin
{
    public enum PlacementHint
    {
        Default,
        LowerPriority,
        LowerPriorityGroup,
        LowerPriorityMasterSite,
        LowerPriorityAllSite
    }
}
