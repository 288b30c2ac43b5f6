// Stand-in for the VMS SDK (VideoOS.*): an item of the configuration with a display name. See the README.
namespace VideoOS.Platform.ConfigurationItems
{
    public interface IConfigurationChildItem
    {
        string DisplayName { get; }
    }
}
