// Stand-in for the VMS SDK (VideoOS.Platform): see the README.
namespace VideoOS.Platform.Client
{
    public abstract class ViewItemManager
    {
    }
}
