// Stand-in for the VMS SDK (VideoOS.*): whether the Smart Client's work space is in normal or setup mode. See the README.
namespace VideoOS.Platform
{
    public enum WorkSpaceState
    {
        Normal,
        Setup
    }
}
