// Stand-in for the VMS SDK (VideoOS.*): the Management Client group an item node is shown in. See the README.
namespace VideoOS.Platform.Admin
{
    public enum Category
    {
        Unknown,
        GeneralSettings,
        Adapters,
        Servers,
        Devices,
        Rules
    }
}
